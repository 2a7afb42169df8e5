/*
 * Holds a RectangleGeometry for data binding and raises PropertyChanged for "Value" on every set,
 * even when the same instance is assigned again.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Telerik.WindowsPhone.Tasks
{
    public class VoiceData : INotifyPropertyChanged
    {
        private RectangleGeometry rectangleGeometry;

        public event PropertyChangedEventHandler PropertyChanged;

        public RectangleGeometry Value
        {
            get
            {
                return this.rectangleGeometry;
            }
            set
            {
                this.rectangleGeometry = value;
                this.OnPropertyChanged("Value");
            }
        }

        protected void OnPropertyChanged(string propName)
        {
            // With no subscribers the event field is null, so the check keeps an unbound instance
            // from throwing.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
