/*
 * Project tile view whose Create builds a ProjectTileModel from Project and GenerateOverdue and
 * makes it the DataContext, so both must be set first; overdue tiles get a fixed colour, others
 * the phone accent brush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Globalization;
using Telerik.WindowsPhone.Tasks.Models3;
using System.Windows.Media;

namespace Telerik.WindowsPhone.Tasks.Views {
    public partial class ProjectTile : UserControl {

        public Project Project { get; set; }

        public bool GenerateOverdue { get; set; }

        public ProjectTile() {
            InitializeComponent();
        }

        public void Create() {
            // The month array is zero-based, so a March due date uses entry 2; with no due date,
            // month and day stay empty.
            this.DataContext = new ProjectTileModel {
                BackgroundBrush = GenerateOverdue ? new SolidColorBrush(Color.FromArgb(0xff, 0xe0, 0x44, 0x0d)) : Application.Current.Resources["PhoneAccentBrush"] as SolidColorBrush,
                Title = Project.Name,
                MonthName = Project.DueDate.HasValue ? DateTimeFormatInfo.CurrentInfo.AbbreviatedMonthGenitiveNames[Project.DueDate.Value.Month - 1] : "",
                DayNumber = Project.DueDate.HasValue ? Project.DueDate.Value.Day.ToString() : "",
                IsOverdue = GenerateOverdue,
                TasksCount = Project.GetActiveTasks().Count()
            };
        }
    }
}
