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
            /// Builds the first table's five columns. All are non-null, so every insert must supply
            /// each value. Only the int column carries the annotation set to true.
            /// </summary>
            internal OperationBuilderQuintet<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation> BuildInitialColumns(ColumnsBuilder table)
            {
                // Arguments are positional, so reordering them changes which column each property
                // of the quintet refers to.
                return new OperationBuilderQuintet<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation>(
                    table.Column<int>(type: StringTable.GetCachedString1179(), nullable: false)
                        .Annotation(StringTable.GetCachedString1180(), true),
                    table.Column<string>(type: StringTable.GetCachedString1177(), maxLength: 64, nullable: false),
                    table.Column<DateTime>(type: StringTable.GetCachedString1177(), nullable: false),
                    table.Column<decimal>(type: StringTable.GetCachedString1177(), nullable: false),
                    table.Column<DateTime>(type: StringTable.GetCachedString1177(), nullable: false));
            }

            /// <summary>
            /// Overload resolution picks this method by column-set type. It matches the five-column
            /// set from BuildInitialColumns.
            /// </summary>
            internal void ConfigurePrimaryKey(CreateTableBuilder<OperationBuilderQuintet<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation>> table)
            {
                table.PrimaryKey(StringTable.GetCachedString1185(), x => x.ID);
            }

            /// <summary>
            /// Second table has four non-null columns. Only the first string is capped, at 64
            /// characters.
            /// </summary>
            internal OperationBuilderQuartet<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation> BuildSecondColumnSet(ColumnsBuilder table)
            {
                return new OperationBuilderQuartet<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation>(
                    table.Column<int>(type: StringTable.GetCachedString1179(), nullable: false)
                        .Annotation(StringTable.GetCachedString1180(), true),
                    table.Column<string>(type: StringTable.GetCachedString1177(), maxLength: 64, nullable: false),
                    table.Column<string>(type: StringTable.GetCachedString1177(), nullable: false),
                    table.Column<DateTime>(type: StringTable.GetCachedString1177(), nullable: false));
            }

            /// <summary>
            /// Matches the four-column set from BuildSecondColumnSet. No overload takes ColumnSet6,
            /// so these methods never key the third table.
            /// </summary>
            internal void ConfigurePrimaryKey(CreateTableBuilder<OperationBuilderQuartet<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation>> table)
            {
                table.PrimaryKey(StringTable.GetCachedString1186(), x => x.ID);
            }

            /// <summary>
            /// Third table has six non-null columns, with text caps of 64, 32, 30 and 30. The bool
            /// column shares the int key's type string.
            /// </summary>
            internal ColumnSet6<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation> BuildThirdColumnSet(ColumnsBuilder table)
            {
                return new ColumnSet6<ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation, ColumnOperation>(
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
