/*
 * Turns a UserControl into a pop-up: whatever content is placed in it is taken out and shown
 * instead in a separate borderless, transparent window. Setting content runs OnContent, which
 * keeps it in _content and empties the control outside the designer. The window opens when the
 * control loads while visible, and opens or closes whenever Visibility changes. Each Show(true)
 * builds a fresh window through CreateDialogWindow, moving _content and the DataContext into it,
 * and IsModal picks a blocking or non-blocking show.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shell;

namespace talnenia.Common
{
    public class Dialog : UserControl
    {
        private Window _dialogWindow = null;
        private object _content = null;
        bool _isOpen;

        public Dialog()
        {
            Loaded += OnLoaded;
        }

        public static DependencyProperty IsModalProperty = DependencyProperty.Register("IsModal", typeof(bool), typeof(Dialog), new PropertyMetadata(true));
        public bool IsModal
        {
            get { return (bool) GetValue(IsModalProperty); }
            set { SetValue(IsModalProperty, value); }
        }

        public static DependencyProperty DropShadowProperty = DependencyProperty.Register("DropShadow", typeof(bool), typeof(Dialog),
            new PropertyMetadata(true));

        public bool DropShadow
        {
            get { return (bool) GetValue(DropShadowProperty); }
            set { SetValue(DropShadowProperty, value); }
        }

        /// <summary>
        /// Height of the draggable caption strip handed to WindowChrome; the default 0 leaves no
        /// part of the window that drags it.
        /// </summary>
        public static DependencyProperty CaptionHeightProperty = DependencyProperty.Register("CaptionHeight", typeof(int), typeof(Dialog), new PropertyMetadata(0));
        public int CaptionHeight
        {
            get { return (int) GetValue(CaptionHeightProperty); }
            set { SetValue(CaptionHeightProperty, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // OnContent sets Content to null, which re-enters this method; returning on null stops
            // that second call from replacing the stored content.
            if (newContent == null)
            {
                return;
            }

            OnContent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Opens only if no Show call has yet set _isOpen and the control is visible; in the
            // designer the content stays inline instead.
            if (!_isOpen)
            {
                if (Visibility == Visibility.Visible)
                {
                    if (!DesignerProperties.GetIsInDesignMode(this))
                    {
                        Show(true);
                    }
                }
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == VisibilityProperty)
            {
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    // Hidden and Collapsed both close the window; Visible builds and shows a new
                    // one.
                    Show((Visibility)e.NewValue == Visibility.Visible);
                }
            }
        }

        public void Show(bool show)
        {
            if (show)
            {
                CreateDialogWindow();
                // ShowDialog returns only once the window closes, so in modal mode the statements
                // after it, including setting _isOpen, run after the dialog ends.
                if (IsModal)
                {
                    _dialogWindow.ShowDialog();
                }
                else
                {
                    _dialogWindow.Show();
                }
            }
            else
            {
                _dialogWindow?.Close();
            }

            _isOpen = show;
        }

        private void CreateDialogWindow()
        {
            // Any earlier window is closed first and gives up the content, so at most one pop-up
            // exists per control and the content can move into the new one.
            _dialogWindow?.Close();
            if (_dialogWindow != null)
            {
                _dialogWindow.Content = null;
            }

            // WPF accepts AllowsTransparency only with WindowStyle.None. With a transparent
            // background only the content draws, and SizeToContent sizes the window to the content
            // plus its margin. The window is centered over the application's main window, if there
            // is one.
            var window = new Window
            {
                Content = _content,
                DataContext = DataContext,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                AllowsTransparency = true,
                BorderThickness = new Thickness(0),
                ShowInTaskbar = false,
                Owner = Application.Current?.MainWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Background = new SolidColorBrush(Colors.Transparent),
                Topmost = true
            };

            var chrome = new WindowChrome
            {
                CaptionHeight = CaptionHeight
            };

            WindowChrome.SetWindowChrome(window, chrome);

            if (DropShadow)
            {
                CreateDropShadow(window);
            }

            _dialogWindow = window;
        }

        /// <summary>
        /// Direction -90 points the shadow straight down, since WPF measures angles
        /// counterclockwise from the right. It is offset by 1 unit, blurred over 7 and half opaque,
        /// and it replaces any effect the element already has.
        /// </summary>
        public static void CreateDropShadow(FrameworkElement element)
        {
            var shadow = new DropShadowEffect();
            shadow.BlurRadius = 7;
            shadow.Direction = -90;
            shadow.RenderingBias = RenderingBias.Quality;
            shadow.ShadowDepth = 1;
            shadow.Color = Colors.Black;
            shadow.Opacity = 0.5;

            element.Effect = shadow;
        }

        private void OnContent()
        {
            if (Content == null)
            {
                return;
            }

            _content = Content;

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Content = null;
            }

            var element = _content as FrameworkElement;
            if (element != null)
            {
                // Ten units on every side; this space lies inside the transparent window and gives
                // the drop shadow room to show.
                element.Margin = new Thickness(10, 10, 10, 10);
            }
        }
    }
}
