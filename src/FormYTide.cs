/*
 * Predicts hourly tide heights for one station in a Windows Forms window from harmonic constants
 * read at startup. The constructor loads the data file through LoadHarmonics into parallel
 * per-constituent lists. It then narrows both calendars and fills the year list to the years that
 * both per-year tables cover. On Generate Predictions, the chosen local dates are turned into UT
 * with ToUT, each hour's height is summed over all constituents, and the hour is shown in Pacific
 * local time through ToPT as an appended tab-separated line. Write to File saves that text as is
 * or with tabs turned into commas, and the predict, clear and write buttons do nothing when the
 * data file was missing.
 */
namespace YTide
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.Text.RegularExpressions;

    public class FormYTide : Form
    {
        private ListBox listBoxYear;
        private Label labelStartDate;
        private MonthCalendar monthCalendarStart;
        private MonthCalendar monthCalendarEnd;
        private Label labelEndDate;
        private Button buttonPredict;
        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuItemYTideQuit;
        private TextBox textBoxOutput;
        /// <summary>
        /// Set once in the constructor; the predict, clear and write handlers check it, since the
        /// data lists below stay null when the file is missing.
        /// </summary>
        private bool dataFileFound;
        /// <summary>
        /// Count of tidal constituents, taken from the first word of the first non-comment line;
        /// every per-constituent list below is read with this many entries.
        /// </summary>
        private int numCons;
        /// <summary>
        /// Year that column 0 of each constituent's equilibrium-argument and node-factor lists
        /// refers to.
        /// </summary>
        private int startingYear;
        private int numEqYears;
        private int numNodeYears;
        /// <summary>
        /// Smaller of numEqYears and numNodeYears, so any year column index below it is valid in
        /// both eqArgs and nodeFacts; for example 25 equilibrium years and 20 node years give 20.
        /// </summary>
        private int numYears;
        private ArrayList harmonicName;
        /// <summary>
        /// Speeds in degrees per hour, since the prediction multiplies them by hours and converts
        /// the resulting angle from degrees to radians.
        /// </summary>
        private ArrayList harmonicSpeed;
        /// <summary>
        /// One inner list per constituent holding numEqYears angles in degrees, one per year
        /// counted from startingYear.
        /// </summary>
        private ArrayList eqArgs;
        /// <summary>
        /// One inner list per constituent holding numNodeYears amplitude multipliers, one per year
        /// counted from startingYear.
        /// </summary>
        private ArrayList nodeFacts;
        /// <summary>
        /// Base height to which every hour's constituent terms are added.
        /// </summary>
        private float yaquinaDatum;
        /// <summary>
        /// Per-constituent phase in degrees, subtracted from the year's equilibrium argument inside
        /// the cosine.
        /// </summary>
        private ArrayList yaquinaHarmOffset;
        /// <summary>
        /// Per-constituent amplitude, multiplied by the year's node factor.
        /// </summary>
        private ArrayList yaquinaHarmScale;
        private ArrayList yearlyDaylightStart;
        private ArrayList yearlyDaylightEnd;
        private Label labelYears;
        private Button buttonClear;
        private CheckBox checkBoxDisplayHeaders;
        private Button buttonWrite;
        private SaveFileDialog saveFileDialog1;
        private GroupBox groupBoxWriteOptions;
        private RadioButton radioButtonCSV;
        private RadioButton radioButtonTSV;
        private Container components = null;

        public FormYTide()
        {
            this.InitializeComponent();
            // A relative path, so the file is looked up in the current working directory.
            if (!File.Exists("harmonics.txt"))
            {
                MessageBox.Show(this,"Data file could not be found.  Please be sure the file \"harmonics.txt\" exists within the same directory as this program.");
                this.dataFileFound = false;
                this.textBoxOutput.Text = "No Data File Found.  Place the harmonics.txt file in the same directory as this program, and then restart the program.";
            }
            else
            {
                this.dataFileFound = true;
                this.LoadHarmonics("harmonics.txt");
                // The usable span is limited by the shorter of the two yearly tables; see
                // numYears.
                this.numYears = this.numEqYears;
                if (this.numNodeYears < this.numEqYears)
                    this.numYears = this.numNodeYears;
                // This only tightens the range: the minimum is raised to January 1 of startingYear
                // when that is later than the calendar's current minimum.
                if (this.startingYear > this.monthCalendarStart.MinDate.Year)
                {
                    this.monthCalendarStart.MinDate = new DateTime(this.startingYear, 1, 1);
                    this.monthCalendarEnd.MinDate = new DateTime(this.startingYear, 1, 1);
                }
                // Example: startingYear 2000 and numYears 20 cap the start calendar at 2019-12-31
                // and the end calendar at 2020-01-01, so a range may end at the midnight after the
                // last covered day.
                if ((this.startingYear + this.numYears) <= this.monthCalendarStart.MaxDate.Year)
                {
                    this.monthCalendarStart.MaxDate = new DateTime((this.startingYear + this.numYears) - 1, 12, 31);
                    this.monthCalendarEnd.MaxDate = new DateTime(this.startingYear + this.numYears, 1, 1);
                }
                // Years are listed newest first, from the start calendar's maximum year down to
                // its minimum.
                for (int i = this.monthCalendarStart.MaxDate.Year; i >= this.monthCalendarStart.MinDate.Year; i--)
                    this.listBoxYear.Items.Add(i.ToString());
            }
        }

        /// <summary>
        /// Reads the file as a state machine keyed by the name of the section being read, in order:
        /// constituent count, names and speeds, starting year, equilibrium-year count, equilibrium
        /// args, node-year count, node factors, station constants. Lines starting with '#' are
        /// skipped, and an empty line throws because line[0] is read.
        /// </summary>
        private void LoadHarmonics(string fileName)
        {
            // The reader walks the file once; ReadLine calls inside the cases consume lines
            // directly, bypassing both the '#' check and the switch.
            StreamReader reader = new StreamReader(fileName);
            string line = "";
            string section = "";
            int constituent = 0;
            int valuesRead = 0;
            while ((line = reader.ReadLine()) != null)
            {
                if (line[0] != '#') //process lines only if they aren't comments
                {
                    #region //begin harmonics load
                    switch (section)
                    {
                        // Only the first space-separated word is used as the constituent count;
                        // the rest of the line is ignored.
                        case "":
                        {
                            string[] words = line.Split(new char[] { ' ' });
                            this.numCons = Convert.ToInt32(words[0]);
                            section = "constituent speeds";
                            this.harmonicName = new ArrayList(this.numCons);
                            this.harmonicSpeed = new ArrayList(this.numCons);
                            continue;
                        }
                        case "constituent speeds":
                        {
                            // One line per constituent, with fields[0] the name and fields[1] the
                            // speed; the name must start in the first column, because leading
                            // whitespace would make fields[0] empty.
                            string[] fields = new Regex("[\\s]+").Split(line);
                            this.harmonicName.Add(fields[0]);
                            this.harmonicSpeed.Add(Convert.ToSingle(fields[1]));
                            // The counter runs from 0 to numCons−1; after the last constituent's
                            // line it is reset for the next table.
                            if (constituent < (this.numCons - 1))
                            {
                                constituent++;
                                continue;
                            }
                            constituent = 0;
                            section = "starting year";
                            continue;
                        }
                        case "starting year":
                        {
                            // The whole line is parsed as a single integer.
                            this.startingYear = Convert.ToInt32(line);
                            section = "equilibrium years";
                            continue;
                        }
                        case "equilibrium years":
                        {
                            this.numEqYears = Convert.ToInt32(line);
                            section = "equilibrium args";
                            this.eqArgs = new ArrayList(this.numCons);
                            continue;
                        }
                        case "equilibrium args":
                        {
                            // Each visit to this case reads one constituent's complete block, so
                            // the table takes numCons visits, each started by a line that only
                            // triggers it.
                            if (constituent < this.numCons)
                            {
                                this.eqArgs.Add(new ArrayList(this.numEqYears));
                                // valuesRead == 0 marks the start of a constituent's block. The current
                                // line, the one that triggered this case, is skipped and values
                                // start on the next line. A block may span several lines and is
                                // read until numEqYears values are collected, with empty split
                                // pieces from leading or trailing spaces ignored.
                                if (valuesRead == 0)
                                    line = reader.ReadLine();
                                while (valuesRead < this.numEqYears)
                                {
                                    string[] fields = new Regex("[\\s]+").Split(line);
                                    foreach (string field in fields)
                                    {
                                        if (field != "")
                                        {
                                            ((ArrayList)this.eqArgs[constituent]).Add(Convert.ToSingle(field));
                                            valuesRead++;
                                        }
                                    }
                                    if (valuesRead < this.numEqYears)
                                        line = reader.ReadLine();
                                }
                                valuesRead = 0;
                                constituent++;
                            }
                            if (constituent < this.numCons)
                                continue;
                            // After the last block one more line is read and dropped here, so the
                            // node-year count comes from the first non-comment line after that.
                            line = reader.ReadLine();
                            section = "node years";
                            constituent = valuesRead = 0;
                            continue;
                        }
                        case "node years":
                        {
                            this.numNodeYears = Convert.ToInt32(line);
                            section = "node factors";
                            this.nodeFacts = new ArrayList(this.numCons);
                            continue;
                        }
                        case "node factors":
                        {
                            if (constituent < this.numCons)
                            {
                                this.nodeFacts.Add(new ArrayList(this.numNodeYears));
                                // Same block reading as for the equilibrium arguments: the
                                // triggering line is skipped and values are gathered across lines
                                // until numNodeYears are read.
                                if (valuesRead == 0)
                                    line = reader.ReadLine();
                                while (valuesRead < this.numNodeYears)
                                {
                                    string[] fields = new Regex("[\\s]+").Split(line);
                                    foreach (string field in fields)
                                    {
                                        if (field != "")
                                        {
                                            ((ArrayList)this.nodeFacts[constituent]).Add(Convert.ToSingle(field));
                                            valuesRead++;
                                        }
                                    }
                                    if (valuesRead < this.numNodeYears)
                                        line = reader.ReadLine();
                                }
                                valuesRead = 0;
                                constituent++;
                            }
                            if (constituent < this.numCons)
                                continue;
                            // As at the end of the equilibrium table, one further line is read and
                            // dropped.
                            line = reader.ReadLine();
                            section = "harmonic constants";
                            constituent = valuesRead = 0;
                            continue;
                        }
                        case "harmonic constants":
                        {
                            // Lines are skipped until the exact station heading line is met; the
                            // line that entered this case is the first one compared.
                            this.yaquinaHarmScale = new ArrayList(this.numCons);
                            this.yaquinaHarmOffset = new ArrayList(this.numCons);
                            while (line != "Southbeach, Yaquina Bay and River, Oregon")
                            {
                                line = reader.ReadLine();
                            }
                            // The line after the heading is skipped, and the next one holds the
                            // datum as its first whitespace-separated word.
                            line = reader.ReadLine();
                            line = reader.ReadLine();
                            this.yaquinaDatum = Convert.ToSingle(line.Split()[0]);
                            // Then numCons lines follow in constituent order, with field 1 the
                            // amplitude and field 2 the phase; field 0 is not read.
                            line = reader.ReadLine();
                            for (constituent = 0; constituent < this.numCons; constituent++)
                            {
                                string[] fields = new Regex("[\\s]+").Split(line);
                                this.yaquinaHarmScale.Add(Convert.ToSingle(fields[1]));
                                this.yaquinaHarmOffset.Add(Convert.ToSingle(fields[2]));
                                line = reader.ReadLine();
                            }
                            // Once the section is set to end, every remaining non-comment line
                            // falls to the default case and is ignored.
                            section = "end";
                            continue;
                        }
                        default:
                        {
                            continue;
                        }
                    }
                    #endregion
                }
            }
            reader.Close();
        }

        /// <summary>
        /// Converts Pacific local time to UT by adding 7 hours in daylight time and 8 otherwise.
        /// Daylight time runs from the second Sunday of March after 02:00 through the first Sunday
        /// of November at 02:00 (before 2007, the first Sunday of April and the last of October).
        /// </summary>
        private DateTime ToUT(DateTime t)
        {
            DateTime daylightStart = this.FindDaylightStart(t.Year);
            DateTime daylightEnd = this.FindDaylightEnd(t.Year);
            // Example: July 1 at 12:00 local gives 19:00 UT and January 1 at 12:00 gives 20:00 UT;
            // the start instant itself counts as standard time and the end instant as daylight
            // time.
            if ((daylightStart < t) && (t <= daylightEnd))
                return t.AddHours(7.0);
            else
                return t.AddHours(8.0);
        }

        /// <summary>
        /// Converts UT back to Pacific local time. The switch instants are shifted to the UT clock,
        /// the start (02:00 standard time) by +8 h and the end (02:00 daylight time) by +7 h;
        /// inside [start, end) the offset is −7 h, otherwise −8 h.
        /// </summary>
        private DateTime ToPT(DateTime t)
        {
            // For 2010 the local switches are March 14 and November 7 at 02:00, so the window here
            // runs from March 14 10:00 UT up to November 7 09:00 UT.
            DateTime daylightStart = this.FindDaylightStart(t.Year).AddHours(8.0);
            DateTime daylightEnd = this.FindDaylightEnd(t.Year).AddHours(7.0);
            if ((daylightStart <= t) && (t < daylightEnd))
                return t.AddHours(-7.0);
            else
                return t.AddHours(-8.0);
        }

        /// <summary>
        /// Returns the local instant daylight time begins. Example: in 2010 March 8 is a Monday, so
        /// the loop stops at Sunday March 14 02:00; in 2006 April 1 is a Saturday, giving April 2.
        /// </summary>
        private DateTime FindDaylightStart(int year)
        {
            DateTime day = (year < 2007) ? new DateTime(year, 4, 1) : new DateTime(year, 3, 8);
            // The day is set to 02:00, the changeover hour, and then stepped forward day by day
            // to the first Sunday on or after March 8 (April 1 before 2007).
            for (day = day.AddHours(2 - day.Hour); day.DayOfWeek != DayOfWeek.Sunday; day = day.AddDays(1.0))
            {
            }
            return day;
        }

        /// <summary>
        /// Returns the local instant daylight time ends. Example: in 2010 November 7 is already a
        /// Sunday and is returned at 02:00; in 2006 October 31 is a Tuesday, so it steps back to
        /// Sunday October 29.
        /// </summary>
        private DateTime FindDaylightEnd(int year)
        {
            DateTime day = (year < 2007) ? new DateTime(year, 10, 31) : new DateTime(year, 11, 7);
            // The day is set to 02:00 and then stepped back day by day from November 7 (October 31
            // before 2007) to the last Sunday on or before it.
            for (day = day.AddHours(2 - day.Hour); day.DayOfWeek != DayOfWeek.Sunday; day = day.AddDays(-1.0))
            {
            }
            return day;
        }

        /// <summary>
        /// Releases the designer container, if any, before the base form releases its controls and
        /// window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Creates the controls, places them at fixed pixel positions, and wires the year list,
        /// predict, clear, write and quit handlers. The write button and both radio buttons share
        /// the group box, so the radio buttons exclude one another, with comma-separated output
        /// checked by default.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBoxYear = new System.Windows.Forms.ListBox();
            this.textBoxOutput = new System.Windows.Forms.TextBox();
            this.labelStartDate = new System.Windows.Forms.Label();
            this.monthCalendarStart = new System.Windows.Forms.MonthCalendar();
            this.monthCalendarEnd = new System.Windows.Forms.MonthCalendar();
            this.labelEndDate = new System.Windows.Forms.Label();
            this.buttonPredict = new System.Windows.Forms.Button();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemYTideQuit = new System.Windows.Forms.MenuItem();
            this.labelYears = new System.Windows.Forms.Label();
            this.buttonClear = new System.Windows.Forms.Button();
            this.checkBoxDisplayHeaders = new System.Windows.Forms.CheckBox();
            this.buttonWrite = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.groupBoxWriteOptions = new System.Windows.Forms.GroupBox();
            this.radioButtonCSV = new System.Windows.Forms.RadioButton();
            this.radioButtonTSV = new System.Windows.Forms.RadioButton();
            this.groupBoxWriteOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBoxYear
            // 
            this.listBoxYear.Location = new System.Drawing.Point(8, 56);
            this.listBoxYear.Name = "listBoxYear";
            this.listBoxYear.Size = new System.Drawing.Size(88, 563);
            this.listBoxYear.TabIndex = 0;
            this.listBoxYear.SelectedIndexChanged += new System.EventHandler(this.listBoxYear_SelectedIndexChanged);
            // 
            // textBoxOutput
            // 
            this.textBoxOutput.AcceptsReturn = true;
            this.textBoxOutput.AcceptsTab = true;
            this.textBoxOutput.AutoSize = false;
            this.textBoxOutput.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxOutput.Location = new System.Drawing.Point(320, 8);
            this.textBoxOutput.Multiline = true;
            this.textBoxOutput.Name = "textBoxOutput";
            this.textBoxOutput.ReadOnly = true;
            this.textBoxOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxOutput.Size = new System.Drawing.Size(648, 608);
            this.textBoxOutput.TabIndex = 1;
            this.textBoxOutput.Text = "";
            // 
            // labelStartDate
            // 
            this.labelStartDate.Location = new System.Drawing.Point(112, 8);
            this.labelStartDate.Name = "labelStartDate";
            this.labelStartDate.Size = new System.Drawing.Size(72, 16);
            this.labelStartDate.TabIndex = 3;
            this.labelStartDate.Text = "Start Date:";
            // 
            // monthCalendarStart
            // 
            this.monthCalendarStart.Location = new System.Drawing.Point(112, 24);
            this.monthCalendarStart.MaxDate = new System.DateTime(9999, 12, 31, 0, 0, 0, 0);
            this.monthCalendarStart.MaxSelectionCount = 1;
            this.monthCalendarStart.Name = "monthCalendarStart";
            this.monthCalendarStart.ShowTodayCircle = false;
            this.monthCalendarStart.TabIndex = 4;
            // 
            // monthCalendarEnd
            // 
            this.monthCalendarEnd.Location = new System.Drawing.Point(112, 248);
            this.monthCalendarEnd.MaxDate = new System.DateTime(9999, 12, 31, 0, 0, 0, 0);
            this.monthCalendarEnd.MaxSelectionCount = 1;
            this.monthCalendarEnd.Name = "monthCalendarEnd";
            this.monthCalendarEnd.ShowTodayCircle = false;
            this.monthCalendarEnd.TabIndex = 5;
            // 
            // labelEndDate
            // 
            this.labelEndDate.Location = new System.Drawing.Point(112, 232);
            this.labelEndDate.Name = "labelEndDate";
            this.labelEndDate.Size = new System.Drawing.Size(88, 16);
            this.labelEndDate.TabIndex = 6;
            this.labelEndDate.Text = "End Date:";
            // 
            // buttonPredict
            // 
            this.buttonPredict.Location = new System.Drawing.Point(112, 424);
            this.buttonPredict.Name = "buttonPredict";
            this.buttonPredict.Size = new System.Drawing.Size(176, 24);
            this.buttonPredict.TabIndex = 7;
            this.buttonPredict.Text = "Generate Predictions";
            this.buttonPredict.Click += new System.EventHandler(this.buttonPredict_Click);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
                {
                    this.menuItem1
                });
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
                {
                    this.menuItemYTideQuit
                });
            this.menuItem1.Text = "YTide";
            // 
            // menuItemYTideQuit
            // 
            this.menuItemYTideQuit.Index = 0;
            this.menuItemYTideQuit.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
            this.menuItemYTideQuit.Text = "Quit";
            this.menuItemYTideQuit.Click += new System.EventHandler(this.menuItemYTideQuit_Click);
            // 
            // labelYears
            // 
            this.labelYears.Location = new System.Drawing.Point(8, 8);
            this.labelYears.Name = "labelYears";
            this.labelYears.Size = new System.Drawing.Size(88, 40);
            this.labelYears.TabIndex = 8;
            this.labelYears.Text = "Years for which we can make predictions:";
            // 
            // buttonClear
            // 
            this.buttonClear.Location = new System.Drawing.Point(112, 456);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(176, 24);
            this.buttonClear.TabIndex = 9;
            this.buttonClear.Text = "Clear TextBox";
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // checkBoxDisplayHeaders
            // 
            this.checkBoxDisplayHeaders.Location = new System.Drawing.Point(120, 488);
            this.checkBoxDisplayHeaders.Name = "checkBoxDisplayHeaders";
            this.checkBoxDisplayHeaders.Size = new System.Drawing.Size(160, 24);
            this.checkBoxDisplayHeaders.TabIndex = 10;
            this.checkBoxDisplayHeaders.Text = "Display Column Headers";
            // 
            // buttonWrite
            // 
            this.buttonWrite.Location = new System.Drawing.Point(0, 72);
            this.buttonWrite.Name = "buttonWrite";
            this.buttonWrite.Size = new System.Drawing.Size(184, 24);
            this.buttonWrite.TabIndex = 11;
            this.buttonWrite.Text = "Write to File";
            this.buttonWrite.Click += new System.EventHandler(this.buttonWrite_Click);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "txt";
            this.saveFileDialog1.Title = "Save File";
            // 
            // groupBoxWriteOptions
            // 
            this.groupBoxWriteOptions.Controls.Add(this.radioButtonTSV);
            this.groupBoxWriteOptions.Controls.Add(this.radioButtonCSV);
            this.groupBoxWriteOptions.Controls.Add(this.buttonWrite);
            this.groupBoxWriteOptions.Location = new System.Drawing.Point(112, 520);
            this.groupBoxWriteOptions.Name = "groupBoxWriteOptions";
            this.groupBoxWriteOptions.Size = new System.Drawing.Size(184, 96);
            this.groupBoxWriteOptions.TabIndex = 12;
            this.groupBoxWriteOptions.TabStop = false;
            this.groupBoxWriteOptions.Text = "Write Options";
            // 
            // radioButtonCSV
            // 
            this.radioButtonCSV.Checked = true;
            this.radioButtonCSV.Location = new System.Drawing.Point(8, 16);
            this.radioButtonCSV.Name = "radioButtonCSV";
            this.radioButtonCSV.Size = new System.Drawing.Size(160, 24);
            this.radioButtonCSV.TabIndex = 12;
            this.radioButtonCSV.TabStop = true;
            this.radioButtonCSV.Text = "Comma Separated Values";
            // 
            // radioButtonTSV
            // 
            this.radioButtonTSV.Location = new System.Drawing.Point(8, 40);
            this.radioButtonTSV.Name = "radioButtonTSV";
            this.radioButtonTSV.Size = new System.Drawing.Size(160, 24);
            this.radioButtonTSV.TabIndex = 13;
            this.radioButtonTSV.Text = "Tab Separated Values";
            // 
            // FormYTide
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(970, 621);
            this.Controls.Add(this.groupBoxWriteOptions);
            this.Controls.Add(this.checkBoxDisplayHeaders);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.labelYears);
            this.Controls.Add(this.buttonPredict);
            this.Controls.Add(this.labelEndDate);
            this.Controls.Add(this.monthCalendarEnd);
            this.Controls.Add(this.monthCalendarStart);
            this.Controls.Add(this.labelStartDate);
            this.Controls.Add(this.textBoxOutput);
            this.Controls.Add(this.listBoxYear);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.Name = "FormYTide";
            this.Text = "YTide";
            this.groupBoxWriteOptions.ResumeLayout(false);
            this.ResumeLayout(false);
        }


        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread, which the save dialog
        /// relies on.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Runs the message loop until the form is closed or disposed.
            Application.Run(new FormYTide());
        }

        private void menuItemYTideQuit_Click(object sender, EventArgs e)
        {
            // Disposing the main form destroys its window, which ends the message loop started in
            // Main.
            this.Dispose();
        }

        private void buttonPredict_Click(object sender, EventArgs e)
        {
            if (this.dataFileFound)
            {
                // SelectionStart is the chosen day at 00:00 local, so predictions run hourly from
                // local midnight of the start day through local midnight of the end day, both
                // included. Choosing the same day twice gives a single line, and an end before the
                // start gives none.
                DateTime start = this.ToUT(this.monthCalendarStart.SelectionStart);
                DateTime end = this.ToUT(this.monthCalendarEnd.SelectionStart);
                // Output is appended, so each run adds to the text already shown, with its own
                // header line when the box is checked.
                if (this.checkBoxDisplayHeaders.Checked)
                    this.textBoxOutput.Text = this.textBoxOutput.Text + "Date\tHour\tTide Height\r\n";
                DateTime hour = start;
                while (hour <= end)
                {
                    float height = this.yaquinaDatum;
                    // This is an index into the per-year lists of eqArgs and nodeFacts, counted from
                    // the file's starting year, for the UT year of this hour. The hours past the last
                    // covered year (to 08:00 UT when the range ends on its final day) keep its column.
                    int index = Math.Min(hour.Year - this.startingYear, this.numYears - 1);
                    // Hours since 00:00 UT on January 1 of that column's year. For example, Feb 1 at
                    // 05:00 gives (32−1)×24+5 = 749.
                    int hoursIntoYear = (int)(hour - new DateTime(this.startingYear + index, 1, 1)).TotalHours;
                    for (int i = 0; i < this.numCons; i++)
                    {
                        // Height = datum + sum over constituents of scale × node factor ×
                        // cos(speed × hours + equilibrium arg − offset), with angles in degrees
                        // converted to radians by 2π/360.
                        height += ((float)this.yaquinaHarmScale[i]) * ((float)((ArrayList)this.nodeFacts[i])[index]) * ((float)Math.Cos((2 * Math.PI * ((((float)this.harmonicSpeed[i]) * hoursIntoYear) + (((float)((ArrayList)this.eqArgs[i])[index]) - ((float)this.yaquinaHarmOffset[i])))) / 360.0));
                    }
                    // Each line is local date, tab, local hour 0–23, tab, height; the write
                    // handler depends on these tabs when it makes comma-separated output.
                    this.textBoxOutput.Text = this.textBoxOutput.Text + this.ToPT(hour).ToShortDateString() + "\t" + this.ToPT(hour).Hour + "\t" + height + "\r\n";
                    // Stepping in UT gives one line per real hour, so the printed local hour
                    // repeats 1 at the autumn switch and skips 2 at the spring switch.
                    hour = hour.AddHours(1.0);
                }
            }
        }



        private void buttonClear_Click(object sender, EventArgs e)
        {
            // Clears only when data was loaded; otherwise the missing-file message stays in place.
            if (this.dataFileFound)
                this.textBoxOutput.Text = "";
        }

        private void buttonWrite_Click(object sender, EventArgs e)
        {
            // Any dialog result other than Cancel goes on to write.
            if (this.dataFileFound && (this.saveFileDialog1.ShowDialog() != DialogResult.Cancel))
            {
                // FileMode.Create makes a new file or truncates an existing one.
                FileStream stream = new FileStream(this.saveFileDialog1.FileName, FileMode.Create, FileAccess.ReadWrite);
                StreamWriter writer = new StreamWriter(stream);
                if (this.radioButtonCSV.Checked)
                {
                    // Every tab, header lines included, becomes a comma.
                    writer.Write(this.textBoxOutput.Text.Replace("\t", ","));
                }
                else
                {
                    writer.Write(this.textBoxOutput.Text);
                }
                // Closing the writer flushes buffered text and closes the underlying stream.
                writer.Close();
            }
        }

        private void listBoxYear_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected entry is one of the year strings added by the constructor.
            int year = Convert.ToInt32(this.listBoxYear.SelectedItem);
            // Both calendars keep their month and day but move to the chosen year, with the day
            // clamped to the month's length; for example, February 29, 2020 moved to 2019 becomes
            // February 28.
            this.monthCalendarStart.SelectionStart = new DateTime(year, this.monthCalendarStart.SelectionStart.Month, Math.Min(this.monthCalendarStart.SelectionStart.Day, DateTime.DaysInMonth(year, this.monthCalendarStart.SelectionStart.Month)));
            this.monthCalendarEnd.SelectionStart = new DateTime(year, this.monthCalendarEnd.SelectionStart.Month, Math.Min(this.monthCalendarEnd.SelectionStart.Day, DateTime.DaysInMonth(year, this.monthCalendarEnd.SelectionStart.Month)));
        }
    }
}
