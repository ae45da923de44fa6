/*
 * Edits a date as three combo boxes whose order follows the current culture's short date pattern:
 * day, month or year, split on the culture's date separator. The constructor builds the item lists
 * and maps each pattern part to a box's items, maximum length and watermark. DateValue and the
 * three ComboBoxN_Text properties are kept in step in both directions. A change to DateValue runs
 * updateComboBoxes, which parses it and writes zero-padded parts. Leaving a box pads single digits
 * and joins the texts into DateValue. The keyboard handlers reject characters that match no item,
 * treat separator keys as "next box" and move on automatically once a box is full.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using FenraNo.Manager;
using Input = System.Windows.Input;

namespace FenraNo.CustomControls
{

    [TemplatePart(Name = TemplatePartComboBox1, Type = typeof(LanreLixComboBox))]
    [TemplatePart(Name = TemplatePartComboBox2, Type = typeof(LanreLixComboBox))]
    [TemplatePart(Name = TemplatePartComboBox3, Type = typeof(LanreLixComboBox))]
    public class LanreLixDateSelector : Control
    {
        #region Template Part Names
        private const string TemplatePartComboBox1 = "PART_DateBox1";
        private const string TemplatePartComboBox2 = "PART_DateBox2";
        private const string TemplatePartComboBox3 = "PART_DateBox3";
        #endregion

        #region Template Part Members
        /// <summary>
        /// These are resolved in OnApplyTemplate and stay null if the template lacks the part, so
        /// every use checks for null.
        /// </summary>
        private LanreLixComboBox dateBox1;
        private LanreLixComboBox dateBox2;
        private LanreLixComboBox dateBox3;
        #endregion

        #region DLLImports
        [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
        private static extern UInt32 MapVirtualKey(UInt32 uCode, UInt32 uMapType);
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Binds two-way by default. Each change runs updateComboBoxes, including changes made by
        /// updateDateValue, so a joined value is parsed again and normalised back into the boxes.
        /// </summary>
        public static readonly DependencyProperty
            DateValueProperty =
            DependencyProperty.Register("DateValue", typeof(string), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => ((LanreLixDateSelector)o).updateComboBoxes()));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Der Datumswert. Wird automatisch mit den Werten der ComboBoxen aktualisiert.")]
        public string DateValue
        {
            get { return (string)GetValue(DateValueProperty); }
            set { SetValue(DateValueProperty, value); }
        }

        /// <summary>
        /// Holds the first box's text. updateComboBoxes writes it from DateValue, and
        /// ComboBoxes_AddPrecedingZero and updateDateValue read it. The second and third properties
        /// follow the same pattern.
        /// </summary>
        public static readonly DependencyProperty
            ComboBox1_TextProperty =
            DependencyProperty.Register("ComboBox1_Text", typeof(string), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Text für die erste LanreLixComboBox
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Text für die erste LanreLixComboBox")]
        public string ComboBox1_Text
        {
            get { return (string)GetValue(ComboBox1_TextProperty); }
            set { SetValue(ComboBox1_TextProperty, value); }
        }

        public static readonly DependencyProperty
            ComboBox2_TextProperty =
            DependencyProperty.Register("ComboBox2_Text", typeof(string), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Text für die zweite LanreLixComboBox
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Text für die zweite LanreLixComboBox")]
        public string ComboBox2_Text
        {
            get { return (string)GetValue(ComboBox2_TextProperty); }
            set { SetValue(ComboBox2_TextProperty, value); }
        }

        /// <summary>
        /// Text für die dritte LanreLixComboBox
        /// </summary>
        public static readonly DependencyProperty
            ComboBox3_TextProperty =
            DependencyProperty.Register("ComboBox3_Text", typeof(string), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(string.Empty));

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Text für die dritte LanreLixComboBox")]
        public string ComboBox3_Text
        {
            get { return (string)GetValue(ComboBox3_TextProperty); }
            set { SetValue(ComboBox3_TextProperty, value); }
        }



        /// <summary>
        /// The constructor assigns one of the shared day, month or year collections here, according
        /// to the culture pattern. It stays null when the matching pattern part starts with a
        /// letter other than y, M or d.
        /// </summary>
        public static readonly DependencyProperty
            ComboBox1_ItemsProperty =
            DependencyProperty.Register("ComboBox1_Items", typeof(ObservableCollection<LanreLixComboBoxItem>), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Collection für die erste LanreLixComboBox
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Collection für die erste LanreLixComboBox")]
        public ObservableCollection<LanreLixComboBoxItem> ComboBox1_Items
        {
            get { return (ObservableCollection<LanreLixComboBoxItem>)GetValue(ComboBox1_ItemsProperty); }
            set { SetValue(ComboBox1_ItemsProperty, value); }
        }

        public static readonly DependencyProperty
            ComboBox2_ItemsProperty =
            DependencyProperty.Register("ComboBox2_Items", typeof(ObservableCollection<LanreLixComboBoxItem>), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Collection für die zweite LanreLixComboBox
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Collection für die zweite LanreLixComboBox")]
        public ObservableCollection<LanreLixComboBoxItem> ComboBox2_Items
        {
            get { return (ObservableCollection<LanreLixComboBoxItem>)GetValue(ComboBox2_ItemsProperty); }
            set { SetValue(ComboBox2_ItemsProperty, value); }
        }

        public static readonly DependencyProperty
            ComboBox3_ItemsProperty =
            DependencyProperty.Register("ComboBox3_Items", typeof(ObservableCollection<LanreLixComboBoxItem>), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Collection für die dritte LanreLixComboBox
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Collection für die dritte LanreLixComboBox")]
        public ObservableCollection<LanreLixComboBoxItem> ComboBox3_Items
        {
            get { return (ObservableCollection<LanreLixComboBoxItem>)GetValue(ComboBox3_ItemsProperty); }
            set { SetValue(ComboBox3_ItemsProperty, value); }
        }

        public static readonly DependencyProperty
            ComboBox1_WatermarkProperty =
            DependencyProperty.Register("ComboBox1_Watermark", typeof(string), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Watermark der ersten ComboBox
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Watermark der ersten ComboBox")]
        public string ComboBox1_Watermark
        {
            get { return (string)GetValue(ComboBox1_WatermarkProperty); }
            set { SetValue(ComboBox1_WatermarkProperty, value); }
        }

        public static readonly DependencyProperty
            ComboBox2_WatermarkProperty =
            DependencyProperty.Register("ComboBox2_Watermark", typeof(string), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Watermark der zweiten ComboBox
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Watermark der ersten ComboBox")]
        public string ComboBox2_Watermark
        {
            get { return (string)GetValue(ComboBox2_WatermarkProperty); }
            set { SetValue(ComboBox2_WatermarkProperty, value); }
        }

        public static readonly DependencyProperty
            ComboBox3_WatermarkProperty =
            DependencyProperty.Register("ComboBox3_Watermark", typeof(string), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Watermark der dritten ComboBox
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Watermark der ersten ComboBox")]
        public string ComboBox3_Watermark
        {
            get { return (string)GetValue(ComboBox3_WatermarkProperty); }
            set { SetValue(ComboBox3_WatermarkProperty, value); }
        }

        /// <summary>
        /// The constructor sets 4 for a year box and 2 for a day or month box. The value stays 0
        /// when the pattern part is not recognised.
        /// </summary>
        public static readonly DependencyProperty
            ComboBox1_LengthProperty =
            DependencyProperty.Register("ComboBox1_Length", typeof(int), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(0));

        /// <summary>
        /// Maximale Länge der ersten ComboBox
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Maximale Länge der ersten ComboBox")]
        public int ComboBox1_Length
        {
            get { return (int)GetValue(ComboBox1_LengthProperty); }
            set { SetValue(ComboBox1_LengthProperty, value); }
        }

        public static readonly DependencyProperty
            ComboBox2_LengthProperty =
            DependencyProperty.Register("ComboBox2_Length", typeof(int), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(0));

        /// <summary>
        /// Maximale Länge der zweiten ComboBox
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Maximale Länge der ersten ComboBox")]
        public int ComboBox2_Length
        {
            get { return (int)GetValue(ComboBox2_LengthProperty); }
            set { SetValue(ComboBox2_LengthProperty, value); }
        }

        public static readonly DependencyProperty
            ComboBox3_LengthProperty =
            DependencyProperty.Register("ComboBox3_Length", typeof(int), typeof(LanreLixDateSelector), new FrameworkPropertyMetadata(0));

        /// <summary>
        /// Maximale Länge der dritten ComboBox
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Maximale Länge der ersten ComboBox")]
        public int ComboBox3_Length
        {
            get { return (int)GetValue(ComboBox3_LengthProperty); }
            set { SetValue(ComboBox3_LengthProperty, value); }
        }

        #endregion

        #region Construtor

        static LanreLixDateSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LanreLixDateSelector),
                new FrameworkPropertyMetadata(typeof(LanreLixDateSelector)));
        }

        public LanreLixDateSelector()
        {
            //
            //  Fallunterscheidung auf die Format, wird von Cultureinfo bekommen
            //      ComboBoxen erstellen
            //
            ObservableCollection<LanreLixComboBoxItem> days = new ObservableCollection<LanreLixComboBoxItem>();
            // Each collection is built once and assigned to at most one box. The box's position
            // follows the culture's pattern.
            ObservableCollection<LanreLixComboBoxItem> months = new ObservableCollection<LanreLixComboBoxItem>();
            ObservableCollection<LanreLixComboBoxItem> years = new ObservableCollection<LanreLixComboBoxItem>();
            LanreLixComboBoxItem item;
            // Gives "01" through "12". Values below 10 get a leading zero so they match the padded
            // text that updateComboBoxes writes.
            for (int i = 1; i <= 12; i++)
            {
                item = new LanreLixComboBoxItem();
                if (i < 10)
                    item.Content = ("0" + i);
                else
                    item.Content = (i.ToString());

                months.Add(item);
            }
            // Always 31 entries, whatever the month. Whether a date like 31.02 is valid is only
            // decided later, when DateTime.TryParse reads DateValue.
            for (int i = 1; i <= 31; i++)
            {
                item = new LanreLixComboBoxItem();
                if (i < 10)
                    item.Content = ("0" + i);
                else
                    item.Content = (i.ToString());
                days.Add(item);
            }
            // Runs in descending order from the current year down to 115 years earlier, which is
            // 116 entries. Years are never padded.
            for (int i = DateTime.Today.Year; i >= DateTime.Today.Year - 115; i--)
            {
                item = new LanreLixComboBoxItem();
                item.Content = (i.ToString());
                years.Add(item);
            }

            // data fetch
            var patternParts = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Split(CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // Each box's watermark comes from these translated strings, selected by the switches
            // below.
            var dayWatermark = LanreLixLanguageManager.TranslateString("IDS_Date_Day", "dd");
            var monthWatermark = LanreLixLanguageManager.TranslateString("IDS_Date_Month", "MM");
            var yearWatermark = LanreLixLanguageManager.TranslateString("IDS_Date_Year", "yyyy");

            // The first character of each pattern part decides what a box holds. With the pattern
            // "M/d/yyyy" and separator "/", the parts are "M", "d" and "yyyy", so box 1 gets
            // months, box 2 gets days and box 3 gets years. The code relies on the pattern
            // producing at least three parts.
            switch (patternParts[0].ElementAt(0))
            {
                case 'y':
                    this.ComboBox1_Items = years;
                    this.ComboBox1_Length = 4;
                    this.ComboBox1_Watermark = yearWatermark;
                    break;
                case 'M':
                    this.ComboBox1_Items = months;
                    this.ComboBox1_Length = 2;
                    this.ComboBox1_Watermark = monthWatermark;
                    break;
                case 'd':
                    this.ComboBox1_Items = days;
                    this.ComboBox1_Length = 2;
                    this.ComboBox1_Watermark = dayWatermark;
                    break;
                // An unrecognised part leaves that box's items, length and watermark at their
                // defaults.
                default:
                    break;
            }
            switch (patternParts[1].ElementAt(0))
            {
                case 'y':
                    this.ComboBox2_Items = years;
                    this.ComboBox2_Length = 4;
                    this.ComboBox2_Watermark = yearWatermark;
                    break;
                case 'M':
                    this.ComboBox2_Items = months;
                    this.ComboBox2_Length = 2;
                    this.ComboBox2_Watermark = monthWatermark;
                    break;
                case 'd':
                    this.ComboBox2_Items = days;
                    this.ComboBox2_Length = 2;
                    this.ComboBox2_Watermark = dayWatermark;
                    break;
                default:
                    break;
            }
            switch (patternParts[2].ElementAt(0))
            {
                case 'y':
                    this.ComboBox3_Items = years;
                    this.ComboBox3_Length = 4;
                    this.ComboBox3_Watermark = yearWatermark;
                    break;
                case 'M':
                    this.ComboBox3_Items = months;
                    this.ComboBox3_Length = 2;
                    this.ComboBox3_Watermark = monthWatermark;
                    break;
                case 'd':
                    this.ComboBox3_Items = days;
                    this.ComboBox3_Length = 2;
                    this.ComboBox3_Watermark = dayWatermark;
                    break;
                default:
                    break;
            }
            // DateValue is still empty at this point, so this clears the three texts. The date
            // boxes are not resolved yet, so no selection is reset.
            updateComboBoxes();
        }

        #endregion

        #region private Methods

        /// <summary>
        /// Runs from DateBox_LostFocus after the padding step. It writes DateValue, which in turn
        /// calls updateComboBoxes through the property callback.
        /// </summary>
        private void updateDateValue()
        {
            // DateValue becomes the joined text as soon as any one box has content. Partial input
            // such as "05" followed by two empty boxes still produces "05.." with a "." separator.
            if (ComboBox1_Text.IsNullOrEmpty() == false || ComboBox2_Text.IsNullOrEmpty() == false ||
                ComboBox3_Text.IsNullOrEmpty() == false)
            {
                string combiText;
                String SEPERATOR = CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
                // The texts are joined in box order with the current separator. For example, "05",
                // "03" and "2020" become "05.03.2020". That order matches the pattern, so
                // DateTime.TryParse in updateComboBoxes can read the result back.
                combiText = ComboBox1_Text + SEPERATOR + ComboBox2_Text + SEPERATOR + ComboBox3_Text;

                this.SetValue(DateValueProperty, combiText);
            }
            else
            {
                // When all boxes are empty, DateValue is cleared. updateComboBoxes then also
                // resets the boxes' selection.
                this.SetValue(DateValueProperty, string.Empty);
            }
        }

        /// <summary>
        /// Distributes a parseable DateValue over the boxes in pattern order. A non-empty value
        /// that does not parse leaves the boxes untouched, so half-typed input survives. An empty
        /// value clears the texts and the selections.
        /// </summary>
        private void updateComboBoxes()
        {
            DateTime castedValue;
            // TryParse uses the current culture, the same one that supplied the pattern and
            // separator used for joining.
            bool IsValid = DateTime.TryParse(DateValue, out castedValue);
            if (IsValid)
            {
                string[] values = new string[3];
                var patternParts = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Split(CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                // The boxes are matched by the leading letter of each pattern part, the same rule
                // the constructor uses. A part with any other letter leaves values[i] null.
                for (int i = 0; i < 3; i++)
                {
                    if (patternParts[i].StartsWith("d"))
                    {
                        values[i] = castedValue.Day.ToString();
                        if (castedValue.Day < 10)
                            values[i] = "0" + values[i];
                    }
                    else if (patternParts[i].StartsWith("M"))
                    {
                        values[i] = castedValue.Month.ToString();
                        if (castedValue.Month < 10)
                            values[i] = "0" + values[i];
                    }
                    else if (patternParts[i].StartsWith("y"))
                    {
                        // The year is written without padding. For example, 2020 gives "2020".
                        values[i] = castedValue.Year.ToString();
                    }
                }
                // Each box text is set through its property setter, so the template's bindings see
                // the new values.
                this.ComboBox1_Text = values[0];
                this.ComboBox2_Text = values[1];
                this.ComboBox3_Text = values[2];
            }
            else
            {
                // The selection is reset only when DateValue is empty. Setting SelectedIndex to -1
                // keeps a previously selected item from still showing after the texts were
                // cleared.
                if (string.IsNullOrEmpty(DateValue))
                {
                    this.ComboBox1_Text = string.Empty;
                    this.ComboBox2_Text = string.Empty;
                    this.ComboBox3_Text = string.Empty;
                    if (dateBox1 != null)
                        dateBox1.SelectedIndex = -1;
                    if (dateBox2 != null)
                        dateBox2.SelectedIndex = -1;
                    if (dateBox3 != null)
                        dateBox3.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Pads any box whose digits form a number from 0 to 9, whatever that box holds. "7." and
        /// "7" both become "07", and so does a year box holding "7". Empty text and text with no
        /// digits fail TryParse and stay as they are.
        /// </summary>
        private void ComboBoxes_AddPrecedingZero()
        {
            int box1Number = 0;
            int box2Number = 0;
            int box3Number = 0;
            bool box1IsNumber = false;
            bool box2IsNumber = false;
            bool box3IsNumber = false;

            // Removes every character that is not a digit before parsing, so trailing separators
            // such as dots do not stop the parse.
            string Pattern = @"[^\d]";

            box1IsNumber = int.TryParse(Regex.Replace(ComboBox1_Text, Pattern, ""), out box1Number);
            box2IsNumber = int.TryParse(Regex.Replace(ComboBox2_Text, Pattern, ""), out box2Number);
            box3IsNumber = int.TryParse(Regex.Replace(ComboBox3_Text, Pattern, ""), out box3Number);

            if (box1IsNumber && box1Number >= 0 && box1Number < 10)
            {
                this.SetValue(ComboBox1_TextProperty, "0" + box1Number);
            }
            if (box2IsNumber && box2Number >= 0 && box2Number < 10)
            {
                this.SetValue(ComboBox2_TextProperty, "0" + box2Number);
            }
            if (box3IsNumber && box3Number >= 0 && box3Number < 10)
            {
                this.SetValue(ComboBox3_TextProperty, "0" + box3Number);
            }
        }

        /// <summary>
        /// Hier wird ausgewählt, welches Template(Style) verwendet wird und die entsprechenden ComboBoxen angelegt.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base template must be applied first, so that GetTemplateChild can find the named
            // parts.
            base.OnApplyTemplate();
            dateBox1 = GetTemplateChild(TemplatePartComboBox1) as LanreLixComboBox;

            if (dateBox1 != null)
            {
                // Each box starts with no selection, and all three get the same four handlers. The
                // handlers find the box through the sender.
                dateBox1.SelectedIndex = -1;
                dateBox1.LostFocus += DateBox_LostFocus;
                // A ComboBox has no TextChanged event of its own. Listening for
                // TextBox.TextChangedEvent catches the routed event that bubbles up from the
                // editable text box inside it.
                dateBox1.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(DateBox_TextChanged));
                dateBox1.KeyDown += DateBox_KeyDown;
                dateBox1.PreviewTextInput += DateBox_PreviewTextInput;
            }

            dateBox2 = GetTemplateChild(TemplatePartComboBox2) as LanreLixComboBox;
            if (dateBox2 != null)
            {
                dateBox2.SelectedIndex = -1;
                dateBox2.LostFocus += DateBox_LostFocus;
                dateBox2.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(DateBox_TextChanged));
                dateBox2.KeyDown += DateBox_KeyDown;
                dateBox2.PreviewTextInput += DateBox_PreviewTextInput;
            }

            dateBox3 = GetTemplateChild(TemplatePartComboBox3) as LanreLixComboBox;
            if (dateBox3 != null)
            {
                dateBox3.SelectedIndex = -1;
                dateBox3.LostFocus += DateBox_LostFocus;
                dateBox3.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(DateBox_TextChanged));
                dateBox3.KeyDown += DateBox_KeyDown;
                dateBox3.PreviewTextInput += DateBox_PreviewTextInput;
            }
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Normalises the input and publishes it when a box loses focus. Padding has to come first,
        /// so that the joined DateValue carries two-digit parts.
        /// </summary>
        private void DateBox_LostFocus(object sender, EventArgs e)
        {
            LanreLixComboBox box = sender as LanreLixComboBox;
            if (box != null)
            {
                ComboBoxes_AddPrecedingZero();
            }
            // This runs even when the sender is not a LanreLixComboBox, so DateValue is rebuilt
            // from the current texts either way.
            updateDateValue();
        }

        /// <summary>
        /// Runs on each text change inside a box. Trailing dots are selected so the next keystroke
        /// replaces them. Once the first run of digits reaches MaxLength, focus moves on. For
        /// example, typing "1" then "2" into a day box with MaxLength 2 sends focus to the next
        /// box.
        /// </summary>
        private void DateBox_TextChanged(object sender, EventArgs e)
        {
            LanreLixComboBox box = sender as LanreLixComboBox;
            if (box != null)
            {
                string regex_end = @"(\.+)$";
                var res = Regex.Match(box.Text, regex_end);
                if (res != null && res.Length > 0)
                {
                    // The selection is reset before the trailing dots are selected, so an earlier
                    // selection does not combine with the new start and length.
                    box.SelectionStart = box.SelectionLength = 0;
                    box.SelectionStart = res.Index;
                    box.SelectionLength = res.Length;
                }
                string regex_digitText = @"(\d+)";
                res = Regex.Match(box.Text, regex_digitText);
                if (res != null)
                {
                    // If the text has no digits, the match is empty and has length 0, so focus
                    // moves only when MaxLength is 0 or less.
                    if (res.Length >= box.MaxLength)
                    {
                        Input.TraversalRequest tRequest = new Input.TraversalRequest(Input.FocusNavigationDirection.Next);
                        FrameworkElement el = Input.Keyboard.FocusedElement as FrameworkElement;
                        if (el != null)
                        {
                            el.MoveFocus(tRequest);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the selector itself receives focus, rather than one of its boxes, focus is passed
        /// on to the next element in tab order. Focus from a box bubbling up is ignored by the
        /// OriginalSource check.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (e.OriginalSource != this)
                return;
            Input.TraversalRequest tRequest = new Input.TraversalRequest(Input.FocusNavigationDirection.Next);
            this.MoveFocus(tRequest);
        }

        /// <summary>
        /// Separator-like keys (slash, period, minus, comma, decimal, space) are swallowed and move
        /// focus to the next box. This lets a user type "5.3.2020" across the three boxes.
        /// </summary>
        private void DateBox_KeyDown(object sender, Input.KeyEventArgs e)
        {
            LanreLixComboBox box = sender as LanreLixComboBox;

            // The list is rebuilt on every key press. Contains only needs each key to be present,
            // so listing a key twice changes nothing.
            List<Input.Key> jumpList = new List<Input.Key>() { Input.Key.Divide, Input.Key.OemPeriod, Input.Key.OemMinus, Input.Key.Divide, Input.Key.Subtract, Input.Key.Decimal, Input.Key.OemComma, Input.Key.Space };

            if (box != null && jumpList.Contains(e.Key))
            {
                e.Handled = true;
                Input.TraversalRequest tRequest = new Input.TraversalRequest(Input.FocusNavigationDirection.Next);
                FrameworkElement el = Input.Keyboard.FocusedElement as FrameworkElement;
                if (el != null)
                {
                    el.MoveFocus(tRequest);
                }
            }
            else if (box != null && (e.Key == Input.Key.OemBackTab || e.Key == Input.Key.Tab && (Input.Keyboard.Modifiers & Input.ModifierKeys.Shift) == Input.ModifierKeys.Shift))
            {
                // && binds tighter than ||, so this branch runs for OemBackTab, or for Tab while
                // Shift is held. It swallows the key and moves focus back one element.
                e.Handled = true;
                Input.TraversalRequest tRequest = new Input.TraversalRequest(Input.FocusNavigationDirection.Previous);
                FrameworkElement el = Input.Keyboard.FocusedElement as FrameworkElement;
                if (el != null)
                {
                    el.MoveFocus(tRequest);
                }
            }
        }

        /// <summary>
        /// Works out the text the box would hold after this input. It cancels the input unless some
        /// item's content starts or ends with that text.
        /// </summary>
        private void DateBox_PreviewTextInput(object sender, Input.TextCompositionEventArgs e)
        {
            LanreLixComboBox box = sender as LanreLixComboBox;
            if (box != null)
            {
                // A selected range is removed first, because typed text replaces the selection.
                string _text = box.Text;
                if (box.SelectionStart >= 0 && box.SelectionLength > 0)
                {
                    _text = _text.Remove(box.SelectionStart, box.SelectionLength);
                }
                // Inserts at SelectionStart, which is the caret position once the selection is
                // gone.
                string checkText = _text.Insert(box.SelectionStart, e.Text);

                bool matchesItem = false;
                // Assumes every item is a LanreLixComboBoxItem with non-null Content. The cast throws
                // for any other item type.
                foreach (LanreLixComboBoxItem item in box.Items)
                {
                    // In a month box, typing "3" after "1" gives "13", which matches no item from
                    // "01" to "12" and is rejected. Typing "2" gives "12", which is accepted. A
                    // lone "5" is accepted because "05" ends with it.
                    if (item.Content.ToString().StartsWith(checkText) ||
                       item.Content.ToString().EndsWith(checkText))
                    {
                        matchesItem = true;
                    }
                }
                // Marking the event handled stops the character from reaching the box's text.
                if (!matchesItem)
                {
                    e.Handled = true;
                }
            }
        }
        #endregion
    }
}
