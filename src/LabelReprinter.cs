using AnalyseToolExtension.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace LabelReprinter
{
    /// <summary>
    /// App
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }

        /// <summary>
        /// Application-t indító függvény
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main() {
            LabelReprinter.App app = new LabelReprinter.App();
            app.InitializeComponent();
            app.Run();
        }
    }

    /// <summary>
    /// LabelCreator
    /// </summary>
    public class LabelCreator
    {
        public string RawLabel { get; set; } = string.Empty;

        private bool _refreshMode = false;
        private string _entryKey = string.Empty;

        public LabelCreator()
        {

        }

        /// <summary>
        /// LabelCreator
        /// </summary>
        /// <param name="rawLabel"></param>
        public LabelCreator(string rawLabel)
        {
            this.RawLabel = rawLabel;
        }

        /// <summary>
        /// LabelCreator
        /// </summary>
        /// <param name="rawLabel"></param>
        public LabelCreator(string[] rawLabel)
        {
            if (rawLabel?.Length == 0) return;

            RawLabel = string.Join("", rawLabel ?? Array.Empty<string>());
        }

        /// <summary>
        /// LabelCreator
        /// </summary>
        /// <param name="rawLabel"></param>
        public LabelCreator(IEnumerable<string> rawLabel)
        {
            if (rawLabel != null && !rawLabel.Any()) return;

            RawLabel = string.Join("", rawLabel ?? Array.Empty<string>());
        }

        /// <summary>
        /// LabelCreator
        /// </summary>
        /// <param name="rawLabel"></param>
        public LabelCreator(List<string> rawLabel)
        {
            if (!rawLabel.Any()) return;

            RawLabel = string.Join("", rawLabel.ToArray());
        }

        /// <summary>
        /// LabelCreator
        /// </summary>
        /// <param name="entryKey"></param>
        /// <param name="refreshMode"></param>
        public LabelCreator(string entryKey, bool refreshMode)
        {
            _refreshMode = refreshMode;
            _entryKey = entryKey;
        }

        /// <summary>
        /// Címke kitöltése kapuadatokkal
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private async Task EntryLabelCreator(string entryKey)
        {
            string[] clmRawData = await MesQuery.GetClmTextValue(entryKey);
            if (clmRawData is null) throw new Exception("CLM adatlekérdezés sikertelen!");
            RawLabel = string.Join("", clmRawData);
        }

        /// <summary>
        /// Címke létrehozása
        /// </summary>
        /// <param name="replaceValues"></param>
        /// <returns></returns>
        public async Task<string> CreateLabel(Dictionary<string, string> replaceValues)
        {
            if (!string.IsNullOrEmpty(_entryKey)) await EntryLabelCreator(_entryKey);
            // Üres vagy csak szóközből álló címkeadatból nem készül címke
            if (string.IsNullOrWhiteSpace(RawLabel)) return string.Empty;
            string label = RawLabel;
            // Változók behelyettesítése
            if (replaceValues.Any()) replaceValues.ToList().ForEach(dict =>
            {
                label = label.Replace(dict.Key, dict.Value);
            });
            return label;
        }
    }
}
