using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using ParkingManager.LocalDb;

#nullable disable

namespace ParkingManager.LocalDb.Migrations
{
    public partial class InitialLocalSchema : Migration
    {
        private static void BuildMonthlyPayment(EntityTypeBuilder entity)
        {
            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lr.sr.Lx()).ValueGeneratedOnAdd(), lr.sr.Lr());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(lr.sr.lK()), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lr.sr.Hm()), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.Hi()).IsRequired(true).HasMaxLength(64), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lr.sr.lk()), lr.sr.Lq());

            _ = entity.HasKey(lr.sr.Lx());

            _ = entity.HasIndex(lr.sr.Hi(), lr.sr.Hm()).IsUnique(true);

            _ = Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, lr.sr.Hf());
        }

        private static void BuildSyncRecord(EntityTypeBuilder entity)
        {
            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lr.sr.Lx()).ValueGeneratedOnAdd(), lr.sr.Lr());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.lL()).IsRequired(true), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lr.sr.ll()), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.Hi()).IsRequired(true).HasMaxLength(64), lr.sr.Lq());

            _ = entity.HasKey(lr.sr.Lx());

            _ = entity.HasIndex(lr.sr.Hi()).IsUnique(true);

            _ = Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, lr.sr.HG());
        }

        private static void BuildLinkedRecord(EntityTypeBuilder entity)
        {
            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lr.sr.Lx()).ValueGeneratedOnAdd(), lr.sr.Lr());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lr.sr.lM()), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.Hq()).IsRequired(true).HasMaxLength(64), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.Hi()).IsRequired(true).HasMaxLength(64), lr.sr.Lq());

            _ = entity.HasKey(lr.sr.Lx());

            _ = entity.HasIndex(lr.sr.Hi(), lr.sr.Hq()).IsUnique(true);

            _ = Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, lr.sr.Hh());
        }

        private static void BuildUser(EntityTypeBuilder entity)
        {
            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lr.sr.Lx()).ValueGeneratedOnAdd(), lr.sr.Lr());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.lm()).IsRequired(true).HasMaxLength(128), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.CV()).IsRequired(true).HasMaxLength(256), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lr.sr.lN()), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.ln()).IsRequired(true).HasMaxLength(32), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.Hi()).IsRequired(true).HasMaxLength(64), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.lO()).IsRequired(true).HasMaxLength(128), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.ld()).IsRequired(true).HasMaxLength(64), lr.sr.Lq());

            _ = entity.HasKey(lr.sr.Lx());

            _ = entity.HasIndex(lr.sr.CV(), lr.sr.Hi()).IsUnique(true);

            _ = Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, lr.sr.gh());
        }

        private static void BuildActivityLog(EntityTypeBuilder entity)
        {
            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lr.sr.Lx()).ValueGeneratedOnAdd(), lr.sr.Lr());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(lr.sr.lF()), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.lo()), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.lP()).IsRequired(true).HasMaxLength(32), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.lp()).IsRequired(true), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(lr.sr.lQ()), lr.sr.Lr());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.Hq()).IsRequired(true).HasMaxLength(64), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.HP()).IsRequired(true).HasMaxLength(16), lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(lr.sr.Hi()).IsRequired(true).HasMaxLength(64), lr.sr.Lq());

            _ = entity.HasKey(lr.sr.Lx());

            _ = entity.HasIndex(lr.sr.HP());

            _ = entity.HasIndex(lr.sr.Hi());

            _ = Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, lr.sr.HH());
        }
    }
}
