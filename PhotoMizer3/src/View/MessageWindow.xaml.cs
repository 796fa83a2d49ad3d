using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Diagnostics;

namespace PhotoMizer3.View
{
    public partial class MessageWindow : Window
    {
        MessageBoxButton msgButtons;
        public MessageWindow()
        {
            InitializeComponent();
        }

        public MessageWindow(string msg, MessageBoxButton buttons, MessageBoxImage image = MessageBoxImage.None)
        {
            InitializeComponent();
            msgButtons = buttons;
            // Makes visible only the buttons for the chosen combination; any other value leaves
            // them as the markup sets them.
            switch (msgButtons)
            {
                case MessageBoxButton.YesNoCancel:
                    buttonCancel.Visibility = Visibility.Visible;
                    buttonNo.Visibility = Visibility.Visible;
                    buttonYes.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    buttonNo.Visibility = Visibility.Visible;
                    buttonYes.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.OK:
                    buttonOk.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.OKCancel:
                    buttonOk.Visibility = Visibility.Visible;
                    buttonCancel.Visibility = Visibility.Visible;
                    break;
            }
            var regularExpression = new Regex(@"\[a\s+href='(?<link>[^']+)'\](?<text>.*?)\[/a\]",
                                                                                        RegexOptions.Compiled);
            if (regularExpression.Matches(msg).Count > 0)
            {
                txtMessage.Inlines.Clear();
                int start = 0;
                foreach (Match match in regularExpression.Matches(msg))
                {
                    var linkText = match.Groups["link"].Value;
                    // The link group starts 9 characters after "[a href='" when a single space
                    // follows "a", so this is the marker's start: in "Go [a href='x']y[/a]" the
                    // link is at 12 and the marker at 3.
                    var linkTextIndex = match.Groups["link"].Index - 9;
                    var length = match.Groups["link"].Index + linkText.Length;
                    var text = match.Groups["text"].Value;
                    var textIndex = match.Groups["text"].Index;
                    // Despite the name, this is the end index of the text group, not a length.
                    var textLength = match.Groups["text"].Index + +text.Length;
                    // Adds the plain text between the previous marker's end and this marker's
                    // start.
                    if (linkTextIndex > start)
                    {
                        var textFirstPart = msg.Substring(start, linkTextIndex - start);
                        txtMessage.Inlines.Add(textFirstPart);
                    }

                    // new Uri throws UriFormatException if the link is not an absolute URI.
                    Hyperlink hyperlink = new Hyperlink
                    {
                        NavigateUri = new Uri(linkText),
                        Foreground = txtMessage.Foreground
                    };
                    hyperlink.Inlines.Add(text);
                    hyperlink.RequestNavigate += Hyperlink_RequestNavigate;
                    txtMessage.Inlines.Add(hyperlink);
                    // Skips the 4-character "[/a]" so the next plain text starts after the closing
                    // tag; in the example above, 16 + 4 gives 20.
                    start = textLength + 4;
                }
                // Adds any text that follows the last marker.
                if (start < msg.Length)
                {
                    var textSecondPart = msg.Substring(start, msg.Length - start);
                    txtMessage.Inlines.Add(textSecondPart);
                }
            }
            else
            {
                txtMessage.Text = msg;
            }
        }

        /// <summary>
        /// Stays true unless the Show below is called, which it only is through a MessageWindow
        /// reference, since it hides rather than overrides the base method.
        /// </summary>
        bool IsModal = true;
        public new void Show()
        {
            IsModal = false;
            base.Show();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a modal window but throws InvalidOperationException on
            // one not shown with ShowDialog, so the non-modal case closes directly.
            if (IsModal)
            {
                if (sender == buttonOk)
                {
                    this.DialogResult = true;
                }
                else if (sender == buttonCancel)
                {
                    this.DialogResult = false;
                }
                else if (sender == buttonYes)
                {
                    this.DialogResult = true;
                }
                else if (sender == buttonNo)
                {
                    this.DialogResult = false;
                }
            }
            else
            {
                base.Close();
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Closing without a DialogResult makes ShowDialog return false.
            if (e.Key == Key.Escape)
                this.Close();
        }

    }
}
