/*
 * Lets the user pick a grocery delivery slot and book it. When the window loads it runs the
 * Refresh command. That handler fetches slots from the search provider on a BackgroundWorker,
 * groups them by day and publishes them through Slots. The Save command books whatever
 * SelectedSlot holds, also on a worker, and closes the dialog with a true result once the booking
 * succeeds. Both jobs show the status text and spinner while running and hide them when they
 * complete, with or without an error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelteDex.DAL;
using PelteDex.Shared;
using PelteDex.Core.TescoSecureEndpoint;

namespace PelteDex
{
    public partial class WinTescoBook : Window
    {
        public WinTescoBook()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered as a dependency property so bindings see the whole collection change when
        /// RefreshSlots assigns a new dictionary. Keys are days at midnight; values are that day's
        /// slots in the order the provider returned them.
        /// </summary>
        public static readonly DependencyProperty SlotsProperty =
            DependencyProperty.Register("Slots",
            typeof(Galrador.WPF.ObservableDictionary<DateTime, List<DeliverySlot>>),
            typeof(WinTescoBook),
            new UIPropertyMetadata(new Galrador.WPF.ObservableDictionary<DateTime, List<DeliverySlot>>()));

        public Galrador.WPF.ObservableDictionary<DateTime, List<DeliverySlot>> Slots
        {
            get { return GetValue(SlotsProperty) as Galrador.WPF.ObservableDictionary<DateTime, List<DeliverySlot>>; }
            set { SetValue(SlotsProperty, value); }
        }

        public static readonly DependencyProperty SelectedSlotProperty =
            DependencyProperty.Register("SelectedSlot",
                typeof(DeliverySlot),
                typeof(WinTescoBook),
                new UIPropertyMetadata(null, new PropertyChangedCallback(SelectedSlot_Changed)));

        static void SelectedSlot_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Console.WriteLine(e.NewValue);
        }


        /// <summary>
        /// IsSlotSelected reads this to enable the Book button, and BookDelivery takes it as the
        /// slot to book; null means nothing is chosen.
        /// </summary>
        public DeliverySlot SelectedSlot
        {
            get { return GetValue(SelectedSlotProperty) as DeliverySlot; }
            set { SetValue(SelectedSlotProperty, value); }
        }

        #region Events

        private void calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            List<DeliverySlot> slots = null;
            if (calendar.SelectedDate.HasValue && Slots != null && Slots.ContainsKey(calendar.SelectedDate.Value.Date))
            {
                slots = Slots[calendar.SelectedDate.Value.Date];
            }
            lstSlots.ItemsSource = slots;
        }

        /// <summary>
        /// Routing Refresh through the command system, with this window as target, runs
        /// RefreshSlots, so the first load and any later refresh share one path.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            NavigationCommands.Refresh.Execute(null, this);
        }

        /// <summary>
        /// A null message hides both the label and the progress bar; any other string shows both,
        /// with that text in the label.
        /// </summary>
        private void SetStatus(string message)
        {
            if (message == null)
            {
                prgStatus.Visibility = Visibility.Collapsed;
                lblStatus.Visibility = Visibility.Collapsed;
            }
            else
            {
                prgStatus.Visibility = Visibility.Visible;
                lblStatus.Visibility = Visibility.Visible;
                lblStatus.Text = message;
            }
        }

        /// <summary>
        /// The IsLoaded check keeps the Book command disabled until the window has loaded, even if
        /// a slot was set earlier.
        /// </summary>
        private void IsSlotSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsLoaded && SelectedSlot != null;
        }

        private void RefreshSlots(object sender, ExecutedRoutedEventArgs e)
        {
            var worker = new BackgroundWorker();

            // Filled on the worker thread and read only in RunWorkerCompleted, which runs after
            // DoWork has finished, so the two threads never use it at the same time.
            var availableSlots = new Dictionary<DateTime, List<DeliverySlot>>();

            var svc = WPFBLL.GetTescoSearchProvider(this);
            // Without a provider the method returns before the status is set, so no spinner
            // appears and Slots keeps its old value.
            if (svc == null) return;

            worker.DoWork += (s, dwe) =>
            {
                var slots = svc.ListDeliverySlots(false);

                foreach (var slot in slots)
                {
                    // Dropping the time part groups slots by day: two slots starting at 09:00 and
                    // 18:00 on the same day both land under that day's midnight key.
                    var d = new DateTime(slot.SlotDateTimeStart.Year, slot.SlotDateTimeStart.Month,
                                         slot.SlotDateTimeStart.Day);
                    if (!availableSlots.ContainsKey(d))
                    {
                        availableSlots.Add(d, new List<DeliverySlot>());
                    }
                    availableSlots[d].Add(slot);
                }
            };

            worker.RunWorkerCompleted += (s, rwe) =>
                                             {
                                                 SetStatus(null);

                                                 // An exception thrown by ListDeliverySlots arrives
                                                 // here as rwe.Error; its message is shown and Slots
                                                 // is left unchanged.
                                                 if (rwe.Error != null)
                                                 {
                                                     Galrador.UI.DialogBox.Show(this, rwe.Error.Message,
                                                                              I18nUtils.GetString("Errors", "Error"),
                                                                              Galrador.UI.DialogBoxType.Ok,
                                                                              Galrador.UI.DialogBoxIcon.Error);
                                                     return;
                                                 }
                                                 // Assigning a new dictionary, rather than editing
                                                 // the current one, replaces the whole set in one
                                                 // step on the UI thread.
                                                 Slots =
                                                     new Galrador.WPF.ObservableDictionary<DateTime, List<DeliverySlot>>
                                                     (availableSlots);
                                             };
            SetStatus(I18nUtils.GetString("Strings", "Loading"));
            worker.RunWorkerAsync();
        }

        private void BookDelivery(object sender, ExecutedRoutedEventArgs e)
        {
            // The slot is read once on the UI thread, so the worker and the completion handler use
            // the same object even if the selection changes meanwhile.
            var slot = SelectedSlot;

            // The command is normally disabled without a selection, but this check also covers the
            // command being executed from code.
            if (slot == null)
            {
                Galrador.UI.DialogBox.Show(this,
                                         I18nUtils.GetString("Strings", "NoSlotSelected"),
                                         I18nUtils.GetString("Errors", "Error"),
                                         Galrador.UI.DialogBoxType.Ok,
                                         Galrador.UI.DialogBoxIcon.Error);
                return;
            }

            var worker = new BackgroundWorker();

            var svc = WPFBLL.GetTescoSearchProvider(this);
            if (svc == null) return;

            worker.DoWork += (s, dwe) => svc.ChooseDeliverySlot(slot);

            worker.RunWorkerCompleted += (s, rwe) =>
                                             {
                                                 SetStatus(null);

                                                 if (rwe.Error != null)
                                                 {
                                                     Galrador.UI.DialogBox.Show(this, rwe.Error.Message,
                                                                              I18nUtils.GetString("Errors", "Error"),
                                                                              Galrador.UI.DialogBoxType.Ok,
                                                                              Galrador.UI.DialogBoxIcon.Error);
                                                     return;
                                                 }

                                                 // Builds the argument for the SlotBookedFmt string:
                                                 // the day, month name and year of the start, then
                                                 // the start and end times in 24-hour form.
                                                 var s2 = slot.SlotDateTimeStart.ToString("dd MMM yyyy") + " " +
                                                          slot.SlotDateTimeStart.ToString("HH:mm") + "-  " +
                                                          slot.SlotDateTimeEnd.ToString("HH:mm");
                                                 Galrador.UI.DialogBox.Show(this,
                                                                          I18nUtils.GetString("Strings",
                                                                                              "SlotBookedFmt", s2),
                                                                          I18nUtils.GetString("Strings", "BookDelivery"));

                                                 // Setting DialogResult closes the window and hands
                                                 // true back to the ShowDialog caller; this is
                                                 // reached only after a booking without error.
                                                 DialogResult = true;
                                             };
            SetStatus(I18nUtils.GetString("Strings", "Loading"));
            worker.RunWorkerAsync();
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
