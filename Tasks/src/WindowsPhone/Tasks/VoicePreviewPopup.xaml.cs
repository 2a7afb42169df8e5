/*
 * Shows a simulated voice-level meter. StartPreview fills VoiceAnalyzer with 39 VoiceData bars on
 * the first start only, then runs a 200 ms DispatcherTimer that gives every bar a new random
 * height on each tick. StopPreview unhooks and stops that timer. The stop button only raises
 * PreviewStopped, and the timer keeps running until StopPreview is called.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telerik.WindowsPhone.Tasks
{
    public partial class VoicePreviewPopup : UserControl
    {
        public event EventHandler PreviewStopped;

        private DispatcherTimer voiceDataGeneratorTimer;

        /// <summary>
        /// Blocks of 6 by 6 pixels, 14 to a column, set the bar width and the meter height.
        /// </summary>
        private int columnBlocksCount = 14;
        private int columnBlockHeight = 6;
        private int columnBlockWidth = 6;

        private ObservableCollection<VoiceData> voiceDataCollection = new ObservableCollection<VoiceData>();

        public VoicePreviewPopup()
        {
            InitializeComponent();
        }

        public string Title
        {
            set { this.VoiceMemoPopupTitle.Text = value; }
        }

        #region Public Methods

        public void StartPreview()
        {
            this.StartVoiceDataRandomGenerator();
        }

        public void StopPreview()
        {
            this.StopVoiceDataRandomGenerator();
        }

        #endregion

        #region Private Methods

        private void StartVoiceDataRandomGenerator()
        {
            // The bars are created and bound only once, so restarting the preview reuses the same
            // collection.
            if(this.voiceDataCollection.Count == 0)
            {
                this.GenerateVoiceData();
                this.VoiceAnalyzer.ItemsSource = this.voiceDataCollection;

                // 6 × 14 = 84 pixels, the tallest a bar can be.
                this.VoiceAnalyzer.Height = this.columnBlockHeight * this.columnBlocksCount;
            }

            this.voiceDataGeneratorTimer = new DispatcherTimer();
            this.voiceDataGeneratorTimer.Interval = TimeSpan.FromMilliseconds(200);
            this.voiceDataGeneratorTimer.Tick += new EventHandler(GeneratorTimer_Tick);
            this.voiceDataGeneratorTimer.Start();
        }

        void GeneratorTimer_Tick(object sender, EventArgs e)
        {
            this.GenerateNewRandomData();
        }

        private void GenerateNewRandomData()
        {
            Random random = new Random();
            // Bars grow upward: each rectangle starts at analyzerHeight minus its height, so every
            // bar ends at 84.
            int analyzerHeight = this.columnBlockHeight * this.columnBlocksCount;
            int barHeight;
            foreach(var data in this.voiceDataCollection)
            {
                // Random.Next excludes its upper bound, so heights run from 6 to 83 pixels; for 30
                // the rectangle starts at y = 54.
                barHeight = random.Next(this.columnBlockHeight, this.columnBlockHeight * this.columnBlocksCount);
                data.Value = new RectangleGeometry
                {
                    Rect = new Rect(0, analyzerHeight - barHeight, this.columnBlockWidth, barHeight)
                };
            }
        }

        private void GenerateVoiceData()
        {
            int maxColumnsCount = 39;
            for(int i = 0; i < maxColumnsCount; i++)
            {
                this.voiceDataCollection.Add(new VoiceData());
            }
        }

        private void StopVoiceDataRandomGenerator()
        {
            // Stopping before any start does nothing.
            if (this.voiceDataGeneratorTimer == null)
            {
                return;
            }

            // Removing a newly built delegate still detaches the handler, because delegates
            // compare equal by target and method.
            this.voiceDataGeneratorTimer.Tick -= new EventHandler(GeneratorTimer_Tick);
            this.voiceDataGeneratorTimer.Stop();
        }

        /// <summary>
        /// Raising PreviewStopped leaves the timer running; the listener decides when to call
        /// StopPreview.
        /// </summary>
        private void StopVoiceMemo_Click(object sender, RoutedEventArgs e)
        {
            if (this.PreviewStopped != null)
            {
                this.PreviewStopped(this, EventArgs.Empty);
            }
        }

        #endregion        
    }
}
