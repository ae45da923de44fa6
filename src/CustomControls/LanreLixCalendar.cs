using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// Calendar that blocks every date before BlackoutDate, so the first selectable day is
    /// BlackoutDate itself.
    /// </summary>
    public class LanreLixCalendar : System.Windows.Controls.Calendar
    {
        /// <summary>
        /// Default is DateTime.Today, taken once when the class is loaded, not each time a calendar
        /// is created.
        /// </summary>
        public static readonly DependencyProperty BlackoutDateProperty = DependencyProperty.Register("BlackoutDate", typeof(DateTime?), typeof(LanreLixCalendar), new FrameworkPropertyMetadata(DateTime.Today, new PropertyChangedCallback(BlackoutDatePropertyChanged)));

        /// <summary>
        /// Gibt den BlackoutDate im DateTime Format zurück oder legt diesen in dieser Form fest.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt zurück oder setzt ein Datum, welches das erste selektierbare Datum darstellt. D.h. alle Daten vor dem BlackoutDate werden zu den BlackoutDates hinzugefügt. Der Default ist DateTime.Today.")]
        public DateTime? BlackoutDate
        {
            get { return (DateTime?)GetValue(LanreLixCalendar.BlackoutDateProperty); }
            set { SetValue(LanreLixCalendar.BlackoutDateProperty, value); }
        }

        #region DependencyProperty

        /// <summary>
        /// Behandelt die Änderung wenn die BlackoutDate in DateTime Format erneut gesetzt wird.
        /// </summary>
        /// <param name="sender">Das object, welches gerade die Änderung commitet.</param>
        /// <param name="args">Ein DependencyPropertyChangedEventArgs welches ein benutzerdefiniertes Argument darstellt.</param>
        private static void BlackoutDatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            LanreLixCalendar calendar = sender as LanreLixCalendar;
            if (calendar != null)
            {
                // A null new value goes through to AddBlackoutDatesBeforeDate, which then blocks
                // all past dates.
                DateTime? newDate = args.NewValue as DateTime?;

                calendar.AddBlackoutDatesBeforeDate(newDate);
            }
        }

        static LanreLixCalendar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LanreLixCalendar), new FrameworkPropertyMetadata(typeof(LanreLixCalendar)));
        }
        #endregion

        /// <summary>
        /// Fügt dem CalendarBlackoutDatesCollection Datumsreihen hinzu.
        /// </summary>
        public void AddBlackoutDatesBeforeDate(DateTime? currentDate)
        {
            // Alle BlackoutDates löschen.
            BlackoutDates.Clear();

            // HasValue alone already covers the null check.
            if (currentDate != null && currentDate.HasValue)
            {
                // Selected dates inside the new range are deselected first.
                for (int i = SelectedDates.Count - 1; i >= 0; i--)
                {
                    if (SelectedDates[i] < ((DateTime)currentDate).Date)
                    {
                        SelectedDates.RemoveAt(i);
                    }
                }

                // Range from DateTime.MinValue up to the day before; for example 10 March blocks
                // everything up to 9 March.
                BlackoutDates.Add(new CalendarDateRange(DateTime.MinValue, ((DateTime)currentDate).AddDays(-1)));
            }
            else
            {
                // Alle vergangenen Daten zu den BlackoutDates hinzufügen.
                BlackoutDates.AddDatesInPast();
            }
        }

        /// <summary>
        /// Verhindett den Bug, der beim Klick auf die closeButton in der CalendarItem und anschließender Auswahl des Tages auftritt.
        /// Ab .Net 4.0 existiert dieser übergabeparameter md.Handled=true;, was aber nicht funktioniert. 
        /// Siehe etwa folgenden bug Link: http://connect.microsoft.com/VisualStudio/feedback/details/379200/wpf-calendar-closes-on-day-button-click-if-cached-month-view-is-first-rendered.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            // Releases mouse capture held by the calendar or its item after a mouse up, so the
            // next day click is processed normally.
            if (Mouse.Captured is System.Windows.Controls.Calendar || Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Event für das Initalisieren der Calendar.
        /// </summary>
        /// <param name="e">Ereignisdaten für dieses Ereignis.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Anfangsdatum übergeben.
            AddBlackoutDatesBeforeDate(BlackoutDate);
        }
    }
}
