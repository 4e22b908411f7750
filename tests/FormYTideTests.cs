/*
 * Runs the YTide form end to end under xUnit, with a fresh FormYTide built by Open for each test,
 * its controls worked through Find and PerformClick, and results read back from the output text
 * box. Predict is the shared path: it clears the output, sets both calendars and the header check
 * box, clicks predict, and splits the text into tab-separated fields per CRLF line for Hours and
 * Height to parse. Any window that a click opens is answered by arming Answer before that click,
 * because the click does not return until the window closes.
 */
namespace YTide.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    // Drives the real FormYTide as a user does: controls are found by their Name, and the message
    // box and the save dialog (Mono's own forms) are answered by a timer while they are open.
    public class FormYTideTests : IDisposable
    {
        /// <summary>
        /// The no-harmonics test shows that the form looks for its data in the current directory,
        /// so pointing that directory here lets every other test find the data.
        /// </summary>
        private static readonly string Here = Path.GetDirectoryName(typeof(FormYTide).Assembly.Location);
        /// <summary>
        /// Stays null until Open runs, which is why Dispose checks it.
        /// </summary>
        private FormYTide form;

        public FormYTideTests()
        {
            // xUnit builds a new instance for each test, so this undoes the directory change made
            // by the no-harmonics test.
            Environment.CurrentDirectory = Here;
        }

        public void Dispose()
        {
            if (this.form != null)
                this.form.Dispose();
        }

        private void Open()
        {
            this.form = new FormYTide();
            this.form.Show();
        }

        private T Find<T>(string name) where T : Control
        {
            // Searches nested controls too and takes the first match; an unknown name throws
            // IndexOutOfRangeException and a wrong type throws InvalidCastException.
            return (T)this.form.Controls.Find(name, true)[0];
        }

        private string Output
        {
            get { return this.Find<TextBox>("textBoxOutput").Text; }
        }

        // Clears the output, picks the dates and generates; returns the rows split into fields.
        private string[][] Predict(DateTime start, DateTime end, bool headers = false)
        {
            this.Find<Button>("buttonClear").PerformClick();
            this.Find<MonthCalendar>("monthCalendarStart").SelectionStart = start;
            this.Find<MonthCalendar>("monthCalendarEnd").SelectionStart = end;
            this.Find<CheckBox>("checkBoxDisplayHeaders").Checked = headers;
            this.Find<Button>("buttonPredict").PerformClick();
            // RemoveEmptyEntries drops the empty piece after the final CRLF, so there is exactly
            // one array per output line.
            return this.Output.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split('\t')).ToArray();
        }

        /// <summary>
        /// Parses column 1 of the first count rows, so the caller must skip any header row first.
        /// </summary>
        private static int[] Hours(string[][] rows, int count)
        {
            return rows.Take(count).Select(row => int.Parse(row[1])).ToArray();
        }

        private static float Height(string[] row)
        {
            // Uses the current culture, as the date comparisons made with ToShortDateString do.
            return float.Parse(row[2], CultureInfo.CurrentCulture);
        }

        // Answers the first form other than FormYTide that opens while the timer runs.
        private static Timer Answer(Action<Form> answer)
        {
            // A Windows Forms timer ticks on the UI thread, so it still fires inside the modal
            // loop of an open dialog; polling every 200 ms waits for that dialog to appear.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (!(open is FormYTide))
                    {
                        // Stopped before answering so that it cannot fire again while the answer
                        // is running.
                        timer.Stop();
                        answer(open);
                        return;
                    }
                }
            };
            timer.Start();
            // Returned for a using block, which stops the timer if no window ever opened.
            return timer;
        }

        [Fact]
        public void StartListsTheYearsNewestFirstAndBoundsBothCalendars()
        {
            this.Open();
            // Range(2020, 20) yields 2020 through 2039, so the expected order is 2039 down to
            // 2020.
            Assert.Equal(Enumerable.Range(2020, 20).Reverse().Select(y => y.ToString()),
                this.Find<ListBox>("listBoxYear").Items.Cast<string>());
            MonthCalendar start = this.Find<MonthCalendar>("monthCalendarStart");
            MonthCalendar end = this.Find<MonthCalendar>("monthCalendarEnd");
            Assert.Equal(new DateTime(2020, 1, 1), start.MinDate);
            Assert.Equal(new DateTime(2039, 12, 31), start.MaxDate);
            Assert.Equal(new DateTime(2020, 1, 1), end.MinDate);
            // The end calendar allows one day more than the start calendar, so a range can end on
            // the day after the start's last date.
            Assert.Equal(new DateTime(2040, 1, 1), end.MaxDate);
        }

        [Fact]
        public void StartWithoutHarmonicsShowsTheNoticeAndPredictsNothing()
        {
            string empty = Path.Combine(Path.GetTempPath(), "ytide-no-harmonics");
            Directory.CreateDirectory(empty);
            Environment.CurrentDirectory = empty;
            bool answered = false;
            // Open is wrapped because the notice box appears while the form is opening; its first
            // button closes it.
            using (Answer(box => { answered = true; box.Controls.OfType<Button>().First().PerformClick(); }))
                this.Open();
            Assert.True(answered);
            string notice = this.Output;
            Assert.StartsWith("No Data File Found.", notice);
            // Predicting after the failed load leaves the notice untouched.
            this.Find<Button>("buttonPredict").PerformClick();
            Assert.Equal(notice, this.Output);
        }

        [Fact]
        public void PickingAYearKeepsMonthAndDay()
        {
            this.Open();
            MonthCalendar start = this.Find<MonthCalendar>("monthCalendarStart");
            MonthCalendar end = this.Find<MonthCalendar>("monthCalendarEnd");
            start.SelectionStart = new DateTime(2024, 2, 29);
            end.SelectionStart = new DateTime(2024, 3, 15);
            // The list runs newest first with index 0 as 2039, so index 16 selects 2023, and 29
            // Feb becomes 28 Feb in that non-leap year.
            this.Find<ListBox>("listBoxYear").SelectedIndex = 2039 - 2023;
            Assert.Equal(new DateTime(2023, 2, 28), start.SelectionStart);
            Assert.Equal(new DateTime(2023, 3, 15), end.SelectionStart);
        }

        [Fact]
        public void PredictionsGiveHourlyRowsOfLocalDateHourAndHeight()
        {
            this.Open();
            string[][] rows = this.Predict(new DateTime(2022, 1, 10), new DateTime(2022, 1, 11), true);
            Assert.Equal(new[] { "Date", "Hour", "Tide Height" }, rows[0]);
            // 1 header row, plus 24 hours of 10 Jan, plus only the midnight row of the end day,
            // gives 26.
            Assert.Equal(26, rows.Length);
            Assert.Equal(new DateTime(2022, 1, 10).ToShortDateString(), rows[1][0]);
            Assert.Equal(new DateTime(2022, 1, 11).ToShortDateString(), rows[25][0]);
            Assert.Equal(Enumerable.Range(0, 24).Concat(new[] { 0 }), Hours(rows.Skip(1).ToArray(), 25));
            // Compared to 3 decimal places.
            Assert.Equal(2.428f, Height(rows[1]), 3);
        }

        [Fact]
        public void DaylightTimeSkipsTwoInMarchAndRepeatsOneInNovember()
        {
            this.Open();
            // Depends on the machine's local zone skipping 02:00 on 10 Mar 2024 and repeating
            // 01:00 on 3 Nov 2024.
            Assert.Equal(new[] { 0, 1, 3, 4 }, Hours(this.Predict(new DateTime(2024, 3, 10), new DateTime(2024, 3, 11)), 4));
            Assert.Equal(new[] { 0, 1, 1, 2, 3 }, Hours(this.Predict(new DateTime(2024, 11, 3), new DateTime(2024, 11, 4)), 5));
        }

        [Fact]
        public void ARangeAcrossNewYearAgreesWithOneStartedInTheNewYear()
        {
            this.Open();
            string newYearsDay = new DateTime(2022, 1, 1).ToShortDateString();
            // The range starts before the year boundary, and only the rows dated 1 Jan 2022 are
            // kept for comparison.
            string[][] fromOld = this.Predict(new DateTime(2021, 12, 30), new DateTime(2022, 1, 2))
                .Where(row => row[0] == newYearsDay).ToArray();
            string[][] fromNew = this.Predict(new DateTime(2022, 1, 1), new DateTime(2022, 1, 2))
                .Where(row => row[0] == newYearsDay).ToArray();
            Assert.Equal(24, fromOld.Length);
            Assert.Equal(fromNew, fromOld);
            // The final day runs on past the last covered year on the UT clock.
            Assert.Equal(25, this.Predict(new DateTime(2039, 12, 31), new DateTime(2040, 1, 1)).Length);
        }

        [Fact]
        public void ClearEmptiesTheOutput()
        {
            this.Open();
            // A one-day range still yields rows, so the clear has something to remove.
            Assert.NotEmpty(this.Predict(new DateTime(2022, 1, 10), new DateTime(2022, 1, 10)));
            this.Find<Button>("buttonClear").PerformClick();
            Assert.Equal("", this.Output);
        }

        [Fact]
        public void WriteToFileSavesCommaOrTabSeparatedValues()
        {
            this.Open();
            this.Predict(new DateTime(2022, 1, 10), new DateTime(2022, 1, 11), true);
            string path = Path.Combine(Path.GetTempPath(), "ytide-write.txt");
            foreach (bool csv in new[] { true, false })
            {
                // Deleted so that the file read below can only come from this save.
                File.Delete(path);
                this.Find<RadioButton>(csv ? "radioButtonCSV" : "radioButtonTSV").Checked = true;
                using (Answer(dialog =>
                {
                    // The file name box is found as the combo box on the same row as its label.
                    Control label = dialog.Controls.Cast<Control>().First(c => c.Text == "File name:");
                    dialog.Controls.OfType<ComboBox>().First(c => c.Top == label.Top).Text = path;
                    dialog.Controls.OfType<Button>().First(c => c.Text == "Save").PerformClick();
                }))
                    this.Find<Button>("buttonWrite").PerformClick();
                // CSV must equal the shown text with tabs turned into commas, and TSV must equal
                // the text exactly.
                Assert.Equal(csv ? this.Output.Replace('\t', ',') : this.Output, File.ReadAllText(path));
            }
        }

        [Fact]
        public void QuitDisposesTheForm()
        {
            this.Open();
            // The first item of the first menu is expected to close and dispose the form.
            this.form.Menu.MenuItems[0].MenuItems[0].PerformClick();
            Assert.True(this.form.IsDisposed);
        }
    }
}
