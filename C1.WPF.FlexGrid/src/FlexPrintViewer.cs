/*
 * Replaces the viewer's Print command: it opens a print dialog preset from the stored print
 * parameters, then sends the shown document sequence to the chosen queue.
 */
using System.Windows;
using C1.WPF.FlexGrid;
using System.Printing;
using System.Windows.Controls;

class FlexPrintViewer : DocumentViewer
{
    internal PrintParameters printParameters;

    protected override void OnPrintCommand()
    {
        PrintDialog pd = new PrintDialog();
        pd.PrintQueue = printParameters.PrintQueue ?? LocalPrintServer.GetDefaultPrintQueue();
        // This needs the queue set on the line above, because the fallback ticket is read from
        // that queue.
        pd.PrintTicket = printParameters.PrintTicket ?? pd.PrintQueue.DefaultPrintTicket;
        if (pd.ShowDialog().GetValueOrDefault())
        {
            var doc = this.Document as System.Windows.Documents.FixedDocumentSequence;
            doc.PrintTicket = pd.PrintTicket;
            var writer = PrintQueue.CreateXpsDocumentWriter(pd.PrintQueue);
            // Writing is asynchronous, so this method returns before the document finishes
            // spooling.
            writer.WriteAsync(doc, pd.PrintTicket);
        }
    }
}
