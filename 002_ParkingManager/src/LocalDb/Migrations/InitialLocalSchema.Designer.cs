using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using ParkingManager.LocalDb;

#nullable disable

namespace ParkingManager.LocalDb.Migrations
{
    [DbContext(typeof(LocalDbContext))]
    [Migration("20260717232306_InitialLocalSchema")]
    public partial class InitialLocalSchema : Migration
    {
        private static void BuildMonthlyPayment(EntityTypeBuilder entity)
        {
            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(Ignore.lr.sr.Lx()).ValueGeneratedOnAdd(), Ignore.lr.sr.Lr());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(Ignore.lr.sr.lK()), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(Ignore.lr.sr.Hm()), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.Hi()).IsRequired(true).HasMaxLength(64), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(Ignore.lr.sr.lk()), Ignore.lr.sr.Lq());

            _ = entity.HasKey(Ignore.lr.sr.Lx());

            _ = entity.HasIndex(Ignore.lr.sr.Hi(), Ignore.lr.sr.Hm()).IsUnique(true);

            _ = Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, Ignore.lr.sr.Hf());
        }

        private static void BuildSyncRecord(EntityTypeBuilder entity)
        {
            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(Ignore.lr.sr.Lx()).ValueGeneratedOnAdd(), Ignore.lr.sr.Lr());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.lL()).IsRequired(true), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(Ignore.lr.sr.ll()), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.Hi()).IsRequired(true).HasMaxLength(64), Ignore.lr.sr.Lq());

            _ = entity.HasKey(Ignore.lr.sr.Lx());

            _ = entity.HasIndex(Ignore.lr.sr.Hi()).IsUnique(true);

            _ = Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, Ignore.lr.sr.HG());
        }

        private static void BuildLinkedRecord(EntityTypeBuilder entity)
        {
            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(Ignore.lr.sr.Lx()).ValueGeneratedOnAdd(), Ignore.lr.sr.Lr());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(Ignore.lr.sr.lM()), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.Hq()).IsRequired(true).HasMaxLength(64), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.Hi()).IsRequired(true).HasMaxLength(64), Ignore.lr.sr.Lq());

            _ = entity.HasKey(Ignore.lr.sr.Lx());

            _ = entity.HasIndex(Ignore.lr.sr.Hi(), Ignore.lr.sr.Hq()).IsUnique(true);

            _ = Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, Ignore.lr.sr.Hh());
        }

        private static void BuildUser(EntityTypeBuilder entity)
        {
            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(Ignore.lr.sr.Lx()).ValueGeneratedOnAdd(), Ignore.lr.sr.Lr());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.lm()).IsRequired(true).HasMaxLength(128), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.CV()).IsRequired(true).HasMaxLength(256), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(Ignore.lr.sr.lN()), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.ln()).IsRequired(true).HasMaxLength(32), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.Hi()).IsRequired(true).HasMaxLength(64), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.lO()).IsRequired(true).HasMaxLength(128), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.ld()).IsRequired(true).HasMaxLength(64), Ignore.lr.sr.Lq());

            _ = entity.HasKey(Ignore.lr.sr.Lx());

            _ = entity.HasIndex(Ignore.lr.sr.CV(), Ignore.lr.sr.Hi()).IsUnique(true);

            _ = Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, Ignore.lr.sr.gh());
        }

        private static void BuildActivityLog(EntityTypeBuilder entity)
        {
            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(Ignore.lr.sr.Lx()).ValueGeneratedOnAdd(), Ignore.lr.sr.Lr());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<DateTime>(entity.Property<DateTime>(Ignore.lr.sr.lF()), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.lo()), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.lP()).IsRequired(true).HasMaxLength(32), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.lp()).IsRequired(true), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(Ignore.lr.sr.lQ()), Ignore.lr.sr.Lr());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.Hq()).IsRequired(true).HasMaxLength(64), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.HP()).IsRequired(true).HasMaxLength(16), Ignore.lr.sr.Lq());

            _ = Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(Ignore.lr.sr.Hi()).IsRequired(true).HasMaxLength(64), Ignore.lr.sr.Lq());

            _ = entity.HasKey(Ignore.lr.sr.Lx());

            _ = entity.HasIndex(Ignore.lr.sr.HP());

            _ = entity.HasIndex(Ignore.lr.sr.Hi());

            _ = Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, Ignore.lr.sr.HH());
        }
    }
}
