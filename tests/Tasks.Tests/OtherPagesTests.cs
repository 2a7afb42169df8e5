/*
 * Covers the projects list, the feedback, about and what's new pages, the release of a page left
 * with Back, and the voice preview popup. Frame reads the running app's root frame. The tests use
 * it to watch navigation requests, to navigate directly and to reach the page shown. Shown takes a
 * weak reference to the current page. Bars walks the visual tree recursively and collects each
 * bar's rectangle in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Telerik.WindowsPhone.Tasks;
using Telerik.WindowsPhone.Tasks.Models3;
using Xunit;

namespace Tasks.Tests
{
    /// <summary>
    /// The projects list, feedback, about, what's new, and the voice preview popup.
    /// </summary>
    public class OtherPagesTests
    {
        private static PhoneApplicationFrame Frame
        {
            // Valid only after Phone.Start has set the root visual; the cast throws otherwise.
            get { return (PhoneApplicationFrame)Application.Current.RootVisual; }
        }

        [Fact]
        public void AllProjectsListsEachStatusInItsPivotAndOffersANewProject()
        {
            Phone.Start();
            // One project is saved for each of the three statuses, so each pivot should list
            // exactly one.
            new Project { Name = "House", StatusId = ApplicationHelpers.PROJECT_STATUS_ACTIVE_ID }.Save();
            new Project { Name = "Novel", StatusId = ApplicationHelpers.PROJECT_STATUS_NOT_STARTED_ID }.Save();
            new Project { Name = "Taxes", StatusId = ApplicationHelpers.PROJECT_STATUS_COMPLETED_ID }.Save();

            Assert.Contains("[list ActiveProjects]\n  0: House\n-- not started --", Phone.Run("tap active projects\ntap see all projects"));
            Assert.Contains("[list NotStartedProjects]\n  0: Novel\n", Phone.Run("tap not started"));
            Assert.Contains("[list CompletedProjects]\n  0: Taxes\n", Phone.Run("tap completed"));

            List<string> asked = new List<string>();
            // Records every URI the frame is asked to show. Single then proves that New made
            // exactly one navigation request.
            Frame.Navigating += delegate(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e) { asked.Add(e.Uri.ToString()); };
            Phone.Run("tap New");
            Assert.Equal("/Views/EditProject.xaml", asked.Single());

            // The not_started query opens the page on that pivot: its header comes before the list
            // on the screen.
            Frame.Navigate(new Uri("/Views/AllProjects.xaml?not_started", UriKind.Relative));
            Assert.Contains("-- not started --\n[list NotStartedProjects]\n  0: Novel\n", Phone.Run("wait 0"));
        }

        [Fact]
        public void FeedbackAboutAndWhatsNew()
        {
            Phone.Start();
            // Sending with no text launches nothing, and the e-mail goes out only once text is
            // typed.
            Phone.Run("tap Email Feedback\ntap send");
            Assert.Empty(LaunchedTasks.Items);
            Phone.Run("type FeedbackText Lovely app\ntap send");
            // The subject ends with the version, and the typed text becomes the body.
            Assert.Equal("E-mail to feedback@mail.example: Tasks WP7 application feedback, version:1.32 / Lovely app", LaunchedTasks.Items.Single());

            Assert.Contains("about\nVersion: 1.32\n", Phone.Run("back\ntap more\ntap about\ntap rate and review"));
            Assert.Equal("Marketplace review of this app", LaunchedTasks.Items.Last());
            Assert.Contains("== /Views/WhatIsNew.xaml ==", Phone.Run("back\ntap what's new"));
            Assert.Contains("== /Views/Feedback.xaml ==", Phone.Run("tap Feedback"));

            // A page left with Back is let go: the frame does not keep it.
            WeakReference feedback = Shown();
            Phone.Run("back");
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(feedback.IsAlive);
        }

        [Fact]
        public void VoicePreviewBarsChangeOnEveryTickAndStopIsReported()
        {
            Phone.Start();
            VoicePreviewPopup popup = new VoicePreviewPopup();
            int stops = 0;
            popup.PreviewStopped += delegate { stops++; };
            ((Grid)((FrameworkElement)Frame.Content).FindName("LayoutRoot")).Children.Add(popup);

            popup.StartPreview();
            // The two samples are taken 0.2 s apart, after the preview has run for 0.25 s.
            Phone.Run("wait 0.25");
            List<Rect> first = Bars(popup);
            Phone.Run("wait 0.2");
            List<Rect> second = Bars(popup);

            Assert.Equal(39, first.Count);
            Assert.NotEqual(first, second);
            // Every bar is 6 to 83 high and ends at y = 84, so the bars grow upward from a shared
            // baseline.
            Assert.All(second, delegate(Rect bar) { Assert.InRange(bar.Height, 6, 83); Assert.Equal(84, bar.Y + bar.Height); });
            Phone.Run("tap stop");
            // Tapping stop raises PreviewStopped exactly once.
            Assert.Equal(1, stops);
            popup.StopPreview();
        }

        /// <summary>
        /// A weak handle on the page shown, made apart so that no test's local keeps the page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference Shown()
        {
            return new WeakReference(Frame.Content);
        }

        /// <summary>
        /// The rectangles that the popup's bars show, in order.
        /// </summary>
        private static List<Rect> Bars(DependencyObject element)
        {
            List<Rect> bars = new List<Rect>();
            // Only Path elements add a rectangle. The cast throws if such a Path holds any
            // geometry other than RectangleGeometry.
            Path path = element as Path;
            if (path != null)
            {
                bars.Add(((RectangleGeometry)path.Data).Rect);
            }

            // Children are visited depth-first in tree order, so the result keeps the bars in
            // layout order for comparison.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                bars.AddRange(Bars(VisualTreeHelper.GetChild(element, i)));
            }

            return bars;
        }
    }
}
