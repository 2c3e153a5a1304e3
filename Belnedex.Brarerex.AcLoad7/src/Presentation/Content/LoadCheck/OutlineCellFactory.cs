/*
 * Customizes C1FlexGrid cell creation for the outline grid. A first-row column header whose text
 * equals the SeasonType.夏期 or SeasonType.冬期 name gets the matching title brush before the default
 * header content is built. Column 0 cells get an element chosen by row kind, and all other cells
 * use the base factory.
 */
using C1.WPF.FlexGrid;
using Belnedex.Brarerex.AcLoad7.Common;
using Belnedex.Brarerex.AcLoad7.Model;
using System;

namespace Belnedex.Brarerex.AcLoad7.Presentation.Content.LoadCheck
{
	public class OutlineCellFactory : CellFactory
	{
		public override void CreateColumnHeaderContent(C1FlexGrid grid, System.Windows.Controls.Border bdr, CellRange rng)
		{
			if (rng.Row == 0)
			{
				var g = grid.ColumnHeaders;
				if (g[rng.Row, rng.Column].ToString() == Constant.SeasonTypeName(SeasonType.夏期))
				{
					bdr.Background = Constant.SummerTitleBrush;
				}

				if (g[rng.Row, rng.Column].ToString() == Constant.SeasonTypeName(SeasonType.冬期))
				{
					bdr.Background = Constant.WinterTitleBrush;
				}

			}

			base.CreateColumnHeaderContent(grid, bdr, rng);
		}

		public override void CreateCellContent(C1FlexGrid grid, System.Windows.Controls.Border bdr, CellRange rng)
		{
			if (rng.Column == 0)
			{
				Row row = grid.Rows[rng.Row];
				GroupRow gr = row as GroupRow;
				if (gr == null)
				{
					bdr.Child = new RoomCell(row);
				}
				else
				{
					if (gr.Level == 0)
					{
						bdr.Child = new BuildingCell(row);
					}
					else
					{
						// For a group row below level 0, it is the last group level (GroupCell)
						// when the next row is a plain data row. Otherwise it stays a FolderCell,
						// including when it is the grid's final row.
						Boolean isEnd = false;
						if (grid.Rows.Count - 1 > rng.Row)
						{
							gr = grid.Rows[rng.Row + 1] as GroupRow;
							if (gr == null)
							{
								isEnd = true;
							}
						}

						if (isEnd)
						{
							bdr.Child = new GroupCell(row);
						}
						else
						{
							bdr.Child = new FolderCell(row);
						}
					}
				}
			}
			else
			{
				base.CreateCellContent(grid, bdr, rng);

			}
		}
	}
}
