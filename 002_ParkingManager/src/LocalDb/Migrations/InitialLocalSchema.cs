/*
 * Defines the columns of three tables for the initial local schema migration and sets primary keys
 * on two of them. Each Build method takes the migration's ColumnsBuilder and wraps its column
 * operations in a generic column-set object. The type of that set then selects the matching
 * ConfigurePrimaryKey overload when it is given the CreateTableBuilder for that set. Column type
 * names and annotation names come from StringTable lookups rather than literals.
 */
using System;
using App.Strings;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using ColumnOperation = Microsoft.EntityFrameworkCore.Migrations.Operations.Builders.OperationBuilder<Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation>;

#nullable disable

namespace ParkingManager.LocalDb.Migrations
{
    /// <inheritdoc />
    public partial class InitialLocalSchema
    {
        private sealed partial class InitialSchemaTables
        {
            /// <summary>
            /// Returns five columns, all non-nullable: an int carrying an annotation set to true, a
            /// string capped at 64 characters, a DateTime, a decimal and a second DateTime.
            /// </summary>
            internal DailyRevenueColumns<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation> BuildDailyRevenueColumns(ColumnsBuilder table)
            {
                // Arguments are positional, so reordering them changes which column each property
                // of the set refers to.
                return new DailyRevenueColumns<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation>(
                    table.Column<int>(type: StringTable.GetCachedString1179(), nullable: false)
                        .Annotation(StringTable.GetCachedString1180(), true),
                    table.Column<string>(type: StringTable.GetCachedString1177(), maxLength: 64, nullable: false),
                    table.Column<DateTime>(type: StringTable.GetCachedString1177(), nullable: false),
                    table.Column<decimal>(type: StringTable.GetCachedString1177(), nullable: false),
                    table.Column<DateTime>(type: StringTable.GetCachedString1177(), nullable: false));
            }

            /// <summary>
            /// Overload resolution picks this method by column-set type. It matches the five-column
            /// set from BuildDailyRevenueColumns.
            /// </summary>
            internal void ConfigurePrimaryKey(CreateTableBuilder<DailyRevenueColumns<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation>> table)
            {
                // The key is named through a StringTable lookup and covers only the set's ID
                // property, so it applies to the set built by BuildDailyRevenueColumns.
                table.PrimaryKey(StringTable.GetCachedString1185(), x => x.ID);
            }

            /// <summary>
            /// Follows the same pattern as the daily revenue set, with four non-nullable columns:
            /// the annotated int, a 64-character string, a second string and a DateTime.
            /// </summary>
            internal FloorSnapshotColumns<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation> BuildFloorSnapshotColumns(ColumnsBuilder table)
            {
                // The second string has no maxLength argument, so its length is left to whatever
                // column type the lookup names.
                return new FloorSnapshotColumns<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation>(
                    table.Column<int>(type: StringTable.GetCachedString1179(), nullable: false)
                        .Annotation(StringTable.GetCachedString1180(), true),
                    table.Column<string>(type: StringTable.GetCachedString1177(), maxLength: 64, nullable: false),
                    table.Column<string>(type: StringTable.GetCachedString1177(), nullable: false),
                    table.Column<DateTime>(type: StringTable.GetCachedString1177(), nullable: false));
            }

            /// <summary>
            /// Matches the four-column set from BuildFloorSnapshotColumns. No overload takes
            /// IssuedTicketColumns, so these methods never key the third table.
            /// </summary>
            internal void ConfigurePrimaryKey(CreateTableBuilder<FloorSnapshotColumns<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation>> table)
            {
                // The key name comes from a different StringTable entry than the daily revenue
                // key, so the two tables get separate key names.
                table.PrimaryKey(StringTable.GetCachedString1186(), x => x.ID);
            }

            /// <summary>
            /// Six non-nullable columns: the annotated int, strings capped at 64, 32, 30 and 30
            /// characters, and a bool whose type string uses the same lookup as the int column
            /// rather than the one used for the strings.
            /// </summary>
            internal IssuedTicketColumns<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation> BuildIssuedTicketColumns(ColumnsBuilder table)
            {
                // Only the first column of this set carries the annotation, as in the other two
                // sets; the bool column gets none.
                return new IssuedTicketColumns<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation>(
                    table.Column<int>(type: StringTable.GetCachedString1179(), nullable: false)
                        .Annotation(StringTable.GetCachedString1180(), true),
                    table.Column<string>(type: StringTable.GetCachedString1177(), maxLength: 64, nullable: false),
                    table.Column<string>(type: StringTable.GetCachedString1177(), maxLength: 32, nullable: false),
                    table.Column<string>(type: StringTable.GetCachedString1177(), maxLength: 30, nullable: false),
                    table.Column<string>(type: StringTable.GetCachedString1177(), maxLength: 30, nullable: false),
                    table.Column<bool>(type: StringTable.GetCachedString1179(), nullable: false));
            }
        }
    }
}
