// Part of the stand-in for the phone control library (Telerik.Windows.Controls frame, transitions
// and interaction effects); not the real thing. Nothing is drawn, so a transition ends as soon as
// its page is shown.
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Phone.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The frame that plays a transition between pages.
    /// </summary>
    public class RadPhoneApplicationFrame : PhoneApplicationFrame
    {
        public event EventHandler<EventArgs> PageTransitionCompleted;

        public RadTransition Transition { get; set; }

        /// <summary>
        /// Gets the source of the page shown before the current one; null on the first page.
        /// </summary>
        public Uri PreviousUri
        {
            get { return this.PreviousSource; }
        }

        internal override void OnTransitionCompleted()
        {
            if (this.PageTransitionCompleted != null)
            {
                this.PageTransitionCompleted(this, EventArgs.Empty);
            }
        }
    }

    public class RadTransition
    {
        public RadTransition()
        {
            this.ForwardInAnimation = new RadAnimation();
            this.ForwardOutAnimation = new RadAnimation();
        }

        public RadAnimation ForwardInAnimation { get; set; }

        public RadAnimation ForwardOutAnimation { get; set; }
    }

    public class RadContinuumAndSlideTransition : RadTransition
    {
    }

    public class RadAnimation
    {
        public Duration Duration { get; set; }
    }

    /// <summary>
    /// Tap feedback on elements of the allowed types, where it is enabled.
    /// </summary>
    public static class InteractionEffectManager
    {
        public static readonly DependencyProperty IsInteractionEnabledProperty = DependencyProperty.RegisterAttached("IsInteractionEnabled", typeof(bool), typeof(InteractionEffectManager), null);

        private static readonly List<Type> allowedTypes = new List<Type>();

        public static IList<Type> AllowedTypes
        {
            get { return allowedTypes; }
        }
    }

    /// <summary>
    /// The elements of a page that the continuum transition slides on their own.
    /// </summary>
    public static class RadSlideContinuumAnimation
    {
        public static readonly DependencyProperty HeaderElementProperty = DependencyProperty.RegisterAttached("HeaderElement", typeof(FrameworkElement), typeof(RadSlideContinuumAnimation), null);

        public static readonly DependencyProperty ApplicationHeaderElementProperty = DependencyProperty.RegisterAttached("ApplicationHeaderElement", typeof(FrameworkElement), typeof(RadSlideContinuumAnimation), null);
    }
}
