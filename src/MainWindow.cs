/*
 * Looks up a scanned unit, works out the source and destination ids, reads that unit's end-of-line
 * test parameters and run time from Oracle, shows them in text boxes and builds label text that
 * the Print button sends to the chosen printer. Enter in the input box starts UnitSearch, which
 * calls GetTestPlanParameters and GetTestRunCapDate. UnitSearch sets the shared _label field only
 * as its last step. PrintLabel reads that field. So a search that fails part way leaves nothing to
 * print.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AnalyseToolExtension.Clients;
using AnalyseToolExtension.DataObjects;
using AnalyseToolExtension.Query;
using Oracle.ManagedDataAccess.Client;

namespace LabelReprinter
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Connect is async void and is not awaited, so the constructor returns before the
            // connection attempt ends; the printer list is filled once that attempt has completed
            // or failed.
            Connect();
        }

        /// <summary>
        /// Holds the unit info from the last search that got past the id checks, with NextUnitId
        /// replaced by the destination id.
        /// </summary>
        private UnitInfo _unitInfo;
        /// <summary>
        /// Label text from the last search that completed; it is an empty string from the start of
        /// each search until label creation succeeds, which PrintLabel checks.
        /// </summary>
        private string _label;

        /// <summary>
        /// A failure while connecting is shown, and each search connects again.
        /// The system default printer is preselected in the list.
        /// </summary>
        public async void Connect()
        {
            try
            {
                await MesClient.Connect();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
            this.Dispatcher.Invoke(() =>
            {
                // InstalledPrinters is a non-generic collection of printer names, so Cast<string>
                // turns it into a sequence the list can bind to.
                PrintersBox.ItemsSource = PrinterSettings.InstalledPrinters.Cast<string>();
                PrintersBox.SelectedItem = new PrinterSettings().PrinterName;
            });
        }

       


        private async Task UnitSearch(string unitId)
        {
            // The boxes and the label are cleared before validation, so a failed search never shows
            // or prints the previous unit's data.
            this.Dispatcher.Invoke(() =>  
                {
                    _label = string.Empty;
                    UnitIdBox.Text = unitId; 
                    UnitIdTypeBox.Text = string.Empty;
                    PartTypeBox.Text = string.Empty;
                    NextIdBox.Text = string.Empty;
                    MaterialBox.Text = string.Empty;
                    HwBox.Text = string.Empty;
                    ClusterBox.Text = string.Empty;
                    SwBox.Text = string.Empty;
                    RomBox.Text = string.Empty;
                    DateTimeBox.Text = string.Empty;
                    SerialBox.Text = string.Empty;
                }
            );
            if (string.IsNullOrEmpty(unitId))
            {
                MessageBox.Show("Nincs megadva egység azonosító!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            var cq = new ComplexQuery();
            var unitInfo = await cq.GetUnitInfo(unitId);
            Console.WriteLine("UnitInfo loaded : " + unitInfo.UnitId + " | " + unitInfo.UnitIdType);

            this.Dispatcher.Invoke(() => { UnitIdTypeBox.Text = unitInfo?.UnitIdType; });
            string dstId = string.Empty;
            string srcId = string.Empty ;
            bool isFirst = false;

            
            //Check unitId state
            Console.WriteLine("CheckIdState");
            // End of a chain: the unit has a different predecessor and no successor, so with
            // PreUnitId "A" and unitId "B" this gives src "A" and dst "B".
            if (!string.IsNullOrEmpty(unitInfo?.PreUnitId) && unitInfo?.PreUnitId != unitId && string.IsNullOrEmpty(unitInfo?.NextUnitId))
            {
                srcId = unitInfo.PreUnitId;
                dstId = unitId;
                isFirst = false;
            }

            // Start of a chain: a different successor and no predecessor, so src is the unit and
            // dst its successor. If the unit has both a predecessor and a successor, neither
            // branch runs and both ids stay empty.
            if (!string.IsNullOrEmpty(unitInfo?.NextUnitId) && unitInfo?.NextUnitId != unitId && string.IsNullOrEmpty(unitInfo?.PreUnitId))
            {
                srcId = unitId;
                dstId = unitInfo.NextUnitId;
                isFirst = true;
            }

            Console.WriteLine($"CheckIdStateEnd | [isFirst] = {isFirst} | [FirstId] = [{srcId}] | [LastId] = [{dstId}]");
            //srcId
            if (!isFirst)
            {
                // For anything not first, an active build parent wins: a build entry that is not a
                // part and has no Removed value makes this unit the source and the parent the
                // destination, replacing the ids from the end-of-chain case.
                var parentUnit = unitInfo?.BuildInfos?.Find(bi => !bi.IsPart && !bi.Removed.HasValue);
                if (parentUnit != null)
                {
                    srcId = unitInfo.UnitId;
                    dstId = parentUnit.UnitId;
                }
                else
                {
                    // With no parent, the predecessor's info replaces unitInfo, so the EOL run and
                    // label data below come from the predecessor while src and dst keep their
                    // earlier values.
                    Console.WriteLine("Get preUnitId UnitInfo");
                    //load  unitInfo
                    unitInfo = await cq.GetUnitInfo(unitInfo?.PreUnitId);
                    Console.WriteLine("UnitInfo loaded : " + unitInfo.UnitId + " | " + unitInfo.UnitIdType);
                }
            }

            // Both ids are required; for example, a unit with both neighbours and no active parent
            // stops here.
            if (string.IsNullOrEmpty(dstId) || string.IsNullOrEmpty(srcId))
            {
                MessageBox.Show("Tesztfutás adatok hiányoznak!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            
            //push unitInfo
            unitInfo.NextUnitId = dstId;
            // Because NextUnitId was overwritten with dstId just before this, placeholders {8} and
            // {9} below are built from the destination id.
            _unitInfo = unitInfo;
            // The last EOL run at this station is used. A unit with no run there gets none, and so
            // the missing parameters message.
            var eolEvaInfo = unitInfo?.EvaInfo?.FindAll(ei => ei.Station == "CV_EOL1_L01S01").LastOrDefault();
            // With no EOL run, key and seq are null and are bound as DBNull, so the query matches
            // no rows and the empty result triggers the message below.
            var eolTestPlanParameters = await GetTestPlanParameters(eolEvaInfo?.KeyPrt, eolEvaInfo?.SeqKey);
            if (eolTestPlanParameters == null || eolTestPlanParameters?.Count <= 0)
            {
                MessageBox.Show("EOL TestPlan paraméterek hiányosak!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            Dictionary<string, string> replaceDictionary = new Dictionary<string, string>();
            // Keys are parameter numbers as text. Most values keep only the part after the first
            // '=', so "X=ABC" gives "ABC" and "a=b=c" gives "b". A missing number makes First
            // throw, and a value with no '=' makes the index throw; the key handler shows either
            // error.
            replaceDictionary.Add("{0}", eolTestPlanParameters.First(dic => dic.Key == "1").Value.Split('=')[1]);
            replaceDictionary.Add("{1}", eolTestPlanParameters.First(dic => dic.Key == "100").Value);
            replaceDictionary.Add("{2}", eolTestPlanParameters.First(dic => dic.Key == "7").Value.Split('=')[1]);
            replaceDictionary.Add("{3}", eolTestPlanParameters.First(dic => dic.Key == "2").Value.Split('=')[1]);
            replaceDictionary.Add("{4}", eolTestPlanParameters.First(dic => dic.Key == "3").Value.Split('=')[1]);
            replaceDictionary.Add("{5}", eolTestPlanParameters.First(dic => dic.Key == "4").Value.Split('=')[1]);
            replaceDictionary.Add("{6}", eolTestPlanParameters.First(dic => dic.Key == "5").Value.Split('=')[1]);

            var runCapDate = await GetTestRunCapDate(eolEvaInfo?.KeyPrt, eolEvaInfo?.SeqKey);
            // Two-digit year, month and day, then 24-hour time; if the run has no row, DateTime's
            // default value is formatted the same way.
            replaceDictionary.Add("{7}", $"{runCapDate:yyMMdd HH:mm}");
            // The fourth space-separated token of the destination id, so "P Q R S T" gives "S";
            // fewer than four tokens throws an IndexOutOfRangeException.
            replaceDictionary.Add("{8}", unitInfo?.NextUnitId.Split(' ')[3] ?? "XXXXXX");
            replaceDictionary.Add("{9}", unitInfo?.NextUnitId);
            replaceDictionary.Add("{10}", eolTestPlanParameters.First(dic => dic.Key == "200").Value.Split('=')[1]);
            replaceDictionary.Add("{11}", eolTestPlanParameters.First(dic => dic.Key == "202").Value.Split('=')[1]);
            replaceDictionary.Add("{12}", eolTestPlanParameters.First(dic => dic.Key == "201").Value.Split('=')[1]);
            
            // Only some placeholders are shown here; {2} and {4} go into the label alone, and the
            // cluster box joins {10} and {12}, so "7" and "3" show as "7/3".
            this.Dispatcher.Invoke(() =>
                {
                    //fill DateBoxes
                    PartTypeBox.Text = replaceDictionary.First(dic => dic.Key == "{0}").Value;
                    NextIdBox.Text = replaceDictionary.First(dic => dic.Key == "{9}").Value;
                    MaterialBox.Text = replaceDictionary.First(dic => dic.Key == "{1}").Value;
                    HwBox.Text = replaceDictionary.First(dic => dic.Key == "{3}").Value;
                    ClusterBox.Text = replaceDictionary.First(dic => dic.Key == "{10}").Value + @"/" + replaceDictionary.First(dic => dic.Key == "{12}").Value;
                    SwBox.Text = replaceDictionary.First(dic => dic.Key == "{5}").Value;
                    RomBox.Text = replaceDictionary.First(dic => dic.Key == "{6}").Value;
                    DateTimeBox.Text = replaceDictionary.First(dic => dic.Key == "{7}").Value;
                    SerialBox.Text =  replaceDictionary.First(dic => dic.Key == "{8}").Value;  
                }
            );
            // The label is built last, so any failure above leaves _label empty and printing is
            // refused.
            LabelCreator lc = new LabelCreator("1552978",false);
            _label = await lc.CreateLabel(replaceDictionary);
        }

        private void PrintLabel()
        {
            if (string.IsNullOrEmpty(_label))
            {
                MessageBox.Show("Nincs címke adat!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            var printer = string.Empty;
            this.Dispatcher.Invoke(() =>
                {
                    // With no printer selected, SelectedItem is null and ToString throws; the
                    // click handler shows that error.
                    printer = PrintersBox.SelectedItem.ToString();
                }
            );
            // The label text is passed to the printer by name in one call.
            RawPrinterHelper.SendStringToPrinter(printer, _label);
        }

        /// <summary>
        /// Joins the run row that matches key and seq to the parameter rows that share its
        /// PRP_DATE_ID. It returns parameter number mapped to the VALUE_COMMENT column. A repeated
        /// number makes Dictionary.Add throw.
        /// </summary>
        private async Task<Dictionary<string, string>> GetTestPlanParameters(string key, string seq,
            CancellationToken token = default(CancellationToken))
        {
            await MesClient.Connect();
            Dictionary<string, string> rtn = new Dictionary<string, string>();

            using (OracleCommand cmd = MesClient.OraConnection.CreateCommand())
            {
                cmd.CommandText =
                    "SELECT par.prp_par_nr AS VALUE_NR, par.prp_par_val AS VALUE_PRES, par.prp_par_kom AS VALUE_COMMENT FROM EVAPROD.PD_STM_PAR par, EVAPROD.PD_LFD_RUN run WHERE run.RUN_KEY_PRT = :key AND run.RUN_SEQ_KEY = :seq AND par.PRP_DATE_ID = run.PRP_DATE_ID";
                cmd.CommandType = CommandType.Text;
                // Binds :key and :seq by name rather than by the order the parameters are added.
                cmd.BindByName = true;
                cmd.Parameters.Add(new OracleParameter("key", (object)key ?? DBNull.Value));
                cmd.Parameters.Add(new OracleParameter("seq", (object)seq ?? DBNull.Value));
                using (var tiReader = await cmd.ExecuteReaderAsync(token))
                {
                    while (await tiReader.ReadAsync(token))
                    {
                        // A DB null in either column becomes an empty string through
                        // DBNull.ToString.
                        rtn.Add(tiReader["VALUE_NR"].ToString(), tiReader["VALUE_COMMENT"].ToString());
                    }

                    tiReader.Close();
                }
            }

            return rtn;
        }
        /// <summary>
        /// Returns CAP_DATE from the first matching run row, or default(DateTime) when there is
        /// none; a null CAP_DATE in that row makes GetDateTime throw.
        /// </summary>
        private async Task<DateTime> GetTestRunCapDate(string key, string seq, CancellationToken token = default(CancellationToken))
        {
            await MesClient.Connect();
            DateTime rtn = default(DateTime);
            using (OracleCommand cmd = MesClient.OraConnection.CreateCommand())
            {
                cmd.CommandText = "SELECT run.CAP_DATE FROM EVAPROD.PD_LFD_RUN run WHERE run.RUN_KEY_PRT = :key AND run.RUN_SEQ_KEY = :seq ";
                cmd.CommandType = CommandType.Text;
                cmd.BindByName = true;
                cmd.Parameters.Add(new OracleParameter("key", (object)key ?? DBNull.Value));
                cmd.Parameters.Add(new OracleParameter("seq", (object)seq ?? DBNull.Value));
                using (var tiReader = await cmd.ExecuteReaderAsync(token))
                {
                    if (await tiReader.ReadAsync(token))
                    {
                        rtn = tiReader.GetDateTime(0);
                    }
                    tiReader.Close();
                }
            }
            return rtn;
        }

        private async void InputTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter starts a search, and only while the box is editable.
            if (e.Key != Key.Return || InputTextBox.IsReadOnly) return;
            string srcString = string.Empty;
            this.Dispatcher.Invoke(() =>
            {
                srcString = InputTextBox.Text;
                // The box is emptied before the search, so the next scan starts on a clean field
                // even if this search fails.
                InputTextBox.Text = string.Empty;
            });
            try
            {
                await UnitSearch(srcString);
            }
            catch (Exception exception)
            {
                // A failed search is shown, so it does not end the application.
                MessageBox.Show(exception.Message);
            }
        }

        private void PrintButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Printing runs synchronously on the click, and any error is shown rather than
                // thrown.
                PrintLabel();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
            
        }
    }

}
