using System;
using System.Diagnostics;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Win32;
using Soldabex.ColorManager.Utility;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.PrintReport
{
    /// <summary>
    /// Writes the queued items as a Word report.
    /// </summary>
    public class SpireDocCreateWordFileV2
    {
        /// <summary>
        /// Asks where to save the report, writes it and opens it, as the sample list's Excel export does. A failed
        /// save shows an error and does not try to open the file.
        /// </summary>
        public void SpireDocToWordFileV2()
        {
            var dlg = new SaveFileDialog
            {
                Title = S._("PrintReport"),
                DefaultExt = "*.docx",
                Filter = S._("WordFileFilter"),
            };
            if (!dlg.ShowDialog().GetValueOrDefault())
                return;
            try
            {
                WriteWordFile(dlg.FileName);
            }
            catch (Exception error)
            {
                DialogHelper.ShowErrorAsync(S._("Error"), S._("PrintReportFailed$0$", error.Message), error);
                return;
            }
            try
            {
                Process.Start(dlg.FileName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the report: each section as a bold heading and a table of its rows.
        /// </summary>
        public static void WriteWordFile(string fileName)
        {
            using (var document = WordprocessingDocument.Create(fileName, WordprocessingDocumentType.Document))
            {
                var body = new Body();
                foreach (var section in PrintItemsList.CreateReport())
                {
                    body.AppendChild(new Paragraph(new Run(new RunProperties(new Bold()), new Text(section.Heading))));
                    var table = new Table(new TableProperties(new TableBorders(
                        new TopBorder { Val = BorderValues.Single }, new LeftBorder { Val = BorderValues.Single },
                        new BottomBorder { Val = BorderValues.Single }, new RightBorder { Val = BorderValues.Single },
                        new InsideHorizontalBorder { Val = BorderValues.Single }, new InsideVerticalBorder { Val = BorderValues.Single })),
                        new TableGrid(new GridColumn(), new GridColumn(), new GridColumn()));
                    foreach (var row in section.Rows)
                    {
                        var tableRow = table.AppendChild(new TableRow());
                        foreach (var cell in row)
                            tableRow.AppendChild(new TableCell(new Paragraph(new Run(new Text(cell) { Space = SpaceProcessingModeValues.Preserve }))));
                    }
                    body.AppendChild(table);
                    body.AppendChild(new Paragraph());
                }
                document.AddMainDocumentPart().Document = new Document(body);
            }
        }
    }
}
