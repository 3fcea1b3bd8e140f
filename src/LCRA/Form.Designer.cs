using System.Drawing;
using System.Windows.Forms;

namespace LCRA {
    partial class Form1 {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        static Label NewLabel(string text, int x, int y) {
            return new Label { Text = text, Location = new Point(x, y + 3), AutoSize = true };
        }

        static NumericUpDown NewUpDown(int min, int max, int value) {
            return new NumericUpDown { Minimum = min, Maximum = max, Value = value };
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.statusStrip = new StatusStrip();
            this.statusLabel = new ToolStripStatusLabel();
            this.progressBar = new ToolStripProgressBar();
            this.bottomPanel = new Panel();
            this.log = new TextBox();
            this.cancelButton = new Button();
            this.picturePanel = new Panel();
            this.pictureText = new TextBox();
            this.tabs = new TabControl();
            this.samplesPage = new TabPage("Samples");
            this.automataPage = new TabPage("Automata");
            this.learningPage = new TabPage("Learning");
            this.setChooser = new ComboBox();
            this.positiveList = new ListBox();
            this.negativeList = new ListBox();
            this.addPositiveButton = new Button();
            this.addNegativeButton = new Button();
            this.removeSampleButton = new Button();
            this.clearSamplesButton = new Button();
            this.generatorCombo = new ComboBox();
            this.generatorParameters = new TextBox();
            this.countUpDown = NewUpDown(1, 10000, 10);
            this.generateButton = new Button();
            this.automataList = new ListBox();
            this.automatonId = new TextBox();
            this.newAutomatonButton = new Button();
            this.removeAutomatonButton = new Button();
            this.saveAutomatonButton = new Button();
            this.loadAutomatonButton = new Button();
            this.rulesList = new ListBox();
            this.zerosText = new TextBox();
            this.ruleText = new TextBox();
            this.addRuleButton = new Button();
            this.removeRuleButton = new Button();
            this.typeCombo = new ComboBox();
            this.operationCombo = new ComboBox();
            this.verboseCheck = new CheckBox();
            this.runButton = new Button();
            this.statePicture = new PictureBox();
            this.stepTrack = new TrackBar();
            this.stepLabel = new Label();
            this.ruleGeneratorCombo = new ComboBox();
            this.acceptorCombo = new ComboBox();
            this.methodCombo = new ComboBox();
            this.rulesUpDown = NewUpDown(1, 20, 2);
            this.intersectionUpDown = NewUpDown(1, 20, 1);
            this.splitUpDown = NewUpDown(1, 100, 1);
            this.timeLimitUpDown = NewUpDown(0, 86400, 60);
            this.learnButton = new Button();
            this.variablesList = new ListBox();
            this.variableName = new TextBox();
            this.variableValue = new TextBox();
            this.setVariableButton = new Button();
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += this.backgroundWorker_DoWork;
            this.backgroundWorker.ProgressChanged += this.backgroundWorker_ProgressChanged;
            this.backgroundWorker.RunWorkerCompleted += this.backgroundWorker_RunWorkerCompleted;
            // 
            // statusStrip
            // 
            this.statusLabel.Spring = true;
            this.statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.statusLabel.Text = "Ready";
            this.progressBar.Size = new Size(200, 16);
            this.statusStrip.Items.AddRange(new ToolStripItem[] { this.statusLabel, this.progressBar });
            // 
            // bottomPanel: the log and the Cancel button
            // 
            this.log.Multiline = true;
            this.log.ReadOnly = true;
            this.log.ScrollBars = ScrollBars.Vertical;
            this.log.Dock = DockStyle.Fill;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Dock = DockStyle.Right;
            this.cancelButton.Width = 90;
            this.cancelButton.Click += this.cancelButton_Click;
            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Height = 150;
            this.bottomPanel.Controls.Add(this.log);
            this.bottomPanel.Controls.Add(this.cancelButton);
            // 
            // picturePanel: the picture that samples fill and the simulation reads
            // 
            this.pictureText.Multiline = true;
            this.pictureText.ScrollBars = ScrollBars.Both;
            this.pictureText.WordWrap = false;
            this.pictureText.Font = new Font(FontFamily.GenericMonospace, 10f);
            this.pictureText.Dock = DockStyle.Fill;
            this.picturePanel.Dock = DockStyle.Right;
            this.picturePanel.Width = 250;
            this.picturePanel.Controls.Add(this.pictureText);
            this.picturePanel.Controls.Add(new Label { Text = "Picture (one row a line, symbols separated by spaces)", Dock = DockStyle.Top, Height = 32 });
            // 
            // samplesPage
            // 
            this.setChooser.DropDownStyle = ComboBoxStyle.DropDownList;
            this.setChooser.SetBounds(60, 8, 120, 21);
            this.setChooser.SelectedIndexChanged += this.setChooser_SelectedIndexChanged;
            this.positiveList.SetBounds(8, 58, 350, 300);
            this.negativeList.SetBounds(370, 58, 350, 300);
            foreach (var list in new[] { this.positiveList, this.negativeList }) {
                list.FormattingEnabled = true;
                list.HorizontalScrollbar = true;
                list.Format += this.sampleList_Format;
                list.SelectedIndexChanged += this.sampleList_SelectedIndexChanged;
            }
            this.addPositiveButton.Text = "Add positive";
            this.addPositiveButton.SetBounds(8, 366, 110, 26);
            this.addPositiveButton.Click += (s, e) => this.AddSample(true);
            this.addNegativeButton.Text = "Add negative";
            this.addNegativeButton.SetBounds(124, 366, 110, 26);
            this.addNegativeButton.Click += (s, e) => this.AddSample(false);
            this.removeSampleButton.Text = "Remove selected";
            this.removeSampleButton.SetBounds(240, 366, 120, 26);
            this.removeSampleButton.Click += this.removeSampleButton_Click;
            this.clearSamplesButton.Text = "Clear";
            this.clearSamplesButton.SetBounds(366, 366, 80, 26);
            this.clearSamplesButton.Click += this.clearSamplesButton_Click;
            this.generatorCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.generatorCombo.SetBounds(80, 410, 250, 21);
            this.generatorCombo.SelectedIndexChanged += this.generatorCombo_SelectedIndexChanged;
            this.generatorParameters.SetBounds(340, 410, 200, 21);
            this.countUpDown.SetBounds(565, 410, 60, 21);
            this.generateButton.Text = "Generate";
            this.generateButton.SetBounds(635, 408, 85, 26);
            this.generateButton.Click += (s, e) => this.Generate();
            this.samplesPage.Controls.AddRange(new Control[] {
                NewLabel("Set", 8, 8), this.setChooser,
                NewLabel("Positive", 8, 36), this.positiveList, NewLabel("Negative", 370, 36), this.negativeList,
                this.addPositiveButton, this.addNegativeButton, this.removeSampleButton, this.clearSamplesButton,
                NewLabel("Generator", 8, 410), this.generatorCombo, this.generatorParameters,
                NewLabel("n", 548, 410), this.countUpDown, this.generateButton });
            // 
            // automataPage
            // 
            this.automataList.SetBounds(8, 26, 160, 250);
            this.automataList.SelectedIndexChanged += this.automataList_SelectedIndexChanged;
            this.automatonId.SetBounds(8, 282, 160, 21);
            this.automatonId.Text = "A";
            this.newAutomatonButton.Text = "New";
            this.newAutomatonButton.SetBounds(8, 308, 78, 26);
            this.newAutomatonButton.Click += this.newAutomatonButton_Click;
            this.removeAutomatonButton.Text = "Remove";
            this.removeAutomatonButton.SetBounds(90, 308, 78, 26);
            this.removeAutomatonButton.Click += this.removeAutomatonButton_Click;
            this.saveAutomatonButton.Text = "Save...";
            this.saveAutomatonButton.SetBounds(8, 338, 78, 26);
            this.saveAutomatonButton.Click += this.saveAutomatonButton_Click;
            this.loadAutomatonButton.Text = "Load...";
            this.loadAutomatonButton.SetBounds(90, 338, 78, 26);
            this.loadAutomatonButton.Click += this.loadAutomatonButton_Click;
            this.rulesList.SetBounds(180, 26, 330, 250);
            this.rulesList.HorizontalScrollbar = true;
            this.zerosText.SetBounds(230, 284, 280, 21);
            this.zerosText.TextChanged += this.zerosText_TextChanged;
            this.ruleText.SetBounds(180, 312, 250, 21);
            this.ruleText.Text = "* * * * a * * * * -> 0";
            this.addRuleButton.Text = "Add rule";
            this.addRuleButton.SetBounds(435, 310, 75, 26);
            this.addRuleButton.Click += (s, e) => this.AddRule();
            this.removeRuleButton.Text = "Remove rule";
            this.removeRuleButton.SetBounds(420, 338, 90, 26);
            this.removeRuleButton.Click += this.removeRuleButton_Click;
            this.typeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.typeCombo.SetBounds(8, 392, 100, 21);
            this.operationCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.operationCombo.SetBounds(115, 392, 170, 21);
            this.verboseCheck.Text = "Verbose";
            this.verboseCheck.SetBounds(295, 392, 80, 21);
            this.runButton.Text = "Run";
            this.runButton.SetBounds(380, 390, 80, 26);
            this.runButton.Click += (s, e) => this.Simulate();
            this.statePicture.SetBounds(520, 26, 210, 300);
            this.statePicture.SizeMode = PictureBoxSizeMode.Zoom;
            this.statePicture.BorderStyle = BorderStyle.FixedSingle;
            this.stepTrack.SetBounds(520, 330, 210, 45);
            this.stepTrack.Maximum = 0;
            this.stepTrack.ValueChanged += (s, e) => this.ShowStep();
            this.stepLabel.SetBounds(520, 375, 210, 90);
            this.automataPage.Controls.AddRange(new Control[] {
                NewLabel("Automata", 8, 5), this.automataList, this.automatonId, this.newAutomatonButton, this.removeAutomatonButton,
                this.saveAutomatonButton, this.loadAutomatonButton,
                NewLabel("Rules", 180, 5), this.rulesList, NewLabel("Zeros", 180, 284), this.zerosText,
                this.ruleText, this.addRuleButton, this.removeRuleButton,
                NewLabel("Simulation", 8, 370), this.typeCombo, this.operationCombo, this.verboseCheck, this.runButton,
                NewLabel("Replay", 520, 5), this.statePicture, this.stepTrack, this.stepLabel });
            // 
            // learningPage
            // 
            int y = 8;
            foreach (var setting in new Control[] { this.ruleGeneratorCombo, this.acceptorCombo, this.methodCombo,
                this.rulesUpDown, this.intersectionUpDown, this.splitUpDown, this.timeLimitUpDown }) {
                var combo = setting as ComboBox;
                if (combo != null) {
                    combo.DropDownStyle = ComboBoxStyle.DropDownList;
                }
                setting.SetBounds(130, y, 200, 21);
                y += 30;
            }
            this.learnButton.Text = "Learn";
            this.learnButton.SetBounds(130, y, 100, 28);
            this.learnButton.Click += (s, e) => this.Learn();
            this.variablesList.SetBounds(360, 26, 360, 250);
            this.variablesList.SelectedIndexChanged += this.variablesList_SelectedIndexChanged;
            this.variableName.SetBounds(360, 284, 150, 21);
            this.variableValue.SetBounds(515, 284, 120, 21);
            this.setVariableButton.Text = "Set";
            this.setVariableButton.SetBounds(640, 282, 80, 26);
            this.setVariableButton.Click += (s, e) => this.SetVariable();
            this.learningPage.Controls.AddRange(new Control[] {
                NewLabel("Rule generator", 8, 8), this.ruleGeneratorCombo, NewLabel("Acceptor", 8, 38), this.acceptorCombo,
                NewLabel("Method", 8, 68), this.methodCombo, NewLabel("Rules per symbol", 8, 98), this.rulesUpDown,
                NewLabel("Intersection size", 8, 128), this.intersectionUpDown, NewLabel("Split", 8, 158), this.splitUpDown,
                NewLabel("Time limit (s)", 8, 188), this.timeLimitUpDown, this.learnButton,
                NewLabel("Learner settings", 360, 5), this.variablesList, this.variableName, this.variableValue, this.setVariableButton });
            // 
            // tabs
            // 
            this.tabs.Dock = DockStyle.Fill;
            this.tabs.TabPages.AddRange(new TabPage[] { this.samplesPage, this.automataPage, this.learningPage });
            // 
            // Form1
            // 
            this.ClientSize = new Size(1010, 700);
            this.Controls.Add(this.tabs);
            this.Controls.Add(this.picturePanel);
            this.Controls.Add(this.bottomPanel);
            this.Controls.Add(this.statusStrip);
            this.Text = "Picture automata: 2LCRA, CP2LCRA, 2DLCRA";
        }

        internal System.ComponentModel.BackgroundWorker backgroundWorker;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabel;
        private ToolStripProgressBar progressBar;
        private Panel bottomPanel;
        internal TextBox log;
        private Button cancelButton;
        private Panel picturePanel;
        internal TextBox pictureText;
        private TabControl tabs;
        private TabPage samplesPage;
        private TabPage automataPage;
        private TabPage learningPage;
        internal ComboBox setChooser;
        private ListBox positiveList;
        private ListBox negativeList;
        private Button addPositiveButton;
        private Button addNegativeButton;
        private Button removeSampleButton;
        private Button clearSamplesButton;
        internal ComboBox generatorCombo;
        internal TextBox generatorParameters;
        internal NumericUpDown countUpDown;
        private Button generateButton;
        internal ListBox automataList;
        internal TextBox automatonId;
        private Button newAutomatonButton;
        private Button removeAutomatonButton;
        private Button saveAutomatonButton;
        private Button loadAutomatonButton;
        private ListBox rulesList;
        internal TextBox zerosText;
        internal TextBox ruleText;
        private Button addRuleButton;
        private Button removeRuleButton;
        internal ComboBox typeCombo;
        internal ComboBox operationCombo;
        internal CheckBox verboseCheck;
        private Button runButton;
        private PictureBox statePicture;
        internal TrackBar stepTrack;
        internal Label stepLabel;
        internal ComboBox ruleGeneratorCombo;
        internal ComboBox acceptorCombo;
        internal ComboBox methodCombo;
        internal NumericUpDown rulesUpDown;
        internal NumericUpDown intersectionUpDown;
        internal NumericUpDown splitUpDown;
        internal NumericUpDown timeLimitUpDown;
        private Button learnButton;
        internal ListBox variablesList;
        internal TextBox variableName;
        internal TextBox variableValue;
        private Button setVariableButton;
    }
}
