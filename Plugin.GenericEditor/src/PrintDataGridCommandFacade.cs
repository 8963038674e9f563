/*
 * Prints a grid through a PrintDocument that is offered in a print preview: a title line with the
 * table and device, the headers of the visible columns and then the visible rows' cells as the grid
 * shows them, page after page. Column widths follow the grid's, shrunk to fit the page width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Plugin.Common;

namespace Plugin.GenericEditor
{
    public static class PrintDataGridCommandFacade
    {
        public static bool Print(DataGridView dataGridView, DeviceTable deviceTable)
        {
            List<DataGridViewColumn> columns = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (column.Visible)
                    columns.Add(column);
            }
            columns.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));

            int rowIndex = 0;
            PrintDocument document = new PrintDocument();
            document.DocumentName = deviceTable.Name;
            document.BeginPrint += delegate { rowIndex = 0; };
            document.PrintPage += delegate(object sender, PrintPageEventArgs e)
            {
                Font font = dataGridView.Font;
                float lineHeight = font.GetHeight(e.Graphics) + 4;
                float totalWidth = 0;
                foreach (DataGridViewColumn column in columns)
                    totalWidth += column.Width;
                float scale = totalWidth > e.MarginBounds.Width ? e.MarginBounds.Width / totalWidth : 1;
                float y = e.MarginBounds.Top;

                e.Graphics.DrawString(deviceTable.Name + " - " + deviceTable.Device.HostName, new Font(font, FontStyle.Bold), Brushes.Black, e.MarginBounds.Left, y);
                y += lineHeight * 2;
                DrawLine(e.Graphics, columns, null, font, scale, e.MarginBounds.Left, y, lineHeight);
                y += lineHeight;
                e.Graphics.DrawLine(Pens.Black, e.MarginBounds.Left, y, e.MarginBounds.Left + totalWidth * scale, y);

                while (rowIndex < dataGridView.Rows.Count && y + lineHeight <= e.MarginBounds.Bottom)
                {
                    DataGridViewRow row = dataGridView.Rows[rowIndex++];
                    if (!row.Visible || row.IsNewRow)
                        continue;
                    DrawLine(e.Graphics, columns, row, font, scale, e.MarginBounds.Left, y, lineHeight);
                    y += lineHeight;
                }
                e.HasMorePages = rowIndex < dataGridView.Rows.Count;
            };

            using (PrintPreviewDialog preview = new PrintPreviewDialog())
            {
                preview.Document = document;
                preview.ShowDialog();
            }
            return true;
        }

        /// <summary>
        /// Draws the headers (row null) or a row's formatted cells side by side.
        /// </summary>
        private static void DrawLine(Graphics graphics, List<DataGridViewColumn> columns, DataGridViewRow row, Font font, float scale, float x, float y, float lineHeight)
        {
            foreach (DataGridViewColumn column in columns)
            {
                string text = row == null ? column.HeaderText : Convert.ToString(row.Cells[column.Index].FormattedValue);
                graphics.DrawString(text, font, Brushes.Black, new RectangleF(x, y, column.Width * scale, lineHeight));
                x += column.Width * scale;
            }
        }
    }
}
