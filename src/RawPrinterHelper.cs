/*
 * Sends a string to a named Windows printer as one RAW spool job through winspool.drv. The text is
 * encoded, then a document and a page are started, the bytes are written and everything is ended
 * and closed in reverse order. The result is judged only by comparing the written byte count with
 * the encoded length.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LabelReprinter
{
    /// <summary>
    /// Nyers (RAW) adat küldése Windows nyomtatóra a nyomtatási soron keresztül (winspool.drv)
    /// </summary>
    public static class RawPrinterHelper
    {
        /// <summary>
        /// Sequential Unicode layout lets this class marshal as the DOC_INFO_1 structure, so the
        /// three fields must keep this order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DocInfo
        {
            public string DocName;
            /// <summary>
            /// Left null here, so the job goes to the printer and not to a file.
            /// </summary>
            public string OutputFile;
            /// <summary>
            /// The RAW data type tells the spooler to pass the bytes to the device unchanged.
            /// </summary>
            public string DataType;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool StartDocPrinter(IntPtr printer, int level, [In] DocInfo docInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr printer, byte[] bytes, int count, out int written);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr printer);

        /// <summary>
        /// A szöveg küldése egy RAW dokumentumként a nyomtatóra
        /// </summary>
        /// <param name="printerName"></param>
        /// <param name="text"></param>
        /// <returns>Igaz, ha a teljes szöveg kiírásra került</returns>
        public static bool SendStringToPrinter(string printerName, string text)
        {
            // Encoding.Default is the system code page on .NET Framework, so characters outside it
            // may not reach the printer as typed.
            byte[] bytes = Encoding.Default.GetBytes(text);
            int written = 0;
            // No handle was opened, so nothing needs closing.
            if (!OpenPrinter(printerName, out IntPtr printer, IntPtr.Zero)) return false;
            // Level 1 tells the spooler that the structure passed is DOC_INFO_1.
            if (StartDocPrinter(printer, 1, new DocInfo { DocName = "LabelReprinter", DataType = "RAW" }))
            {
                if (StartPagePrinter(printer))
                {
                    // The return value is ignored; a partial or failed write shows up in written
                    // and so makes the result false.
                    WritePrinter(printer, bytes, bytes.Length, out written);
                    EndPagePrinter(printer);
                }
                EndDocPrinter(printer);
            }
            // Reached on every path once OpenPrinter has succeeded, so the handle is always
            // released.
            ClosePrinter(printer);
            // For empty text both sides are zero, so the result is true once the printer has
            // opened.
            return written == bytes.Length;
        }
    }
}
