/*
 * Shows an HTML page in a modal window owned by the application's main window, unless the page's
 * id is already listed in a registry multi-string value. ShowSplash first takes the id from the
 * path, then downloads the page and strips part of it. It then reads a title, a background and a
 * list of name/value pairs that set size, style, position, taskbar presence and the captions of an
 * optional checkbox and button. Finally it hosts a WebBrowser, either alone or in a grid with a
 * bottom row for those controls, and blocks in ShowDialog. The window closes through the button,
 * through links to either of two fragments caught by OnNavigating, or through an outside call to
 * CloseSplash. CloseSplash and OnClosed record splashId in the registry so the page is skipped
 * next time.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Net;
using System.Text;
using System.Diagnostics;

using Ralbevel.ApplicationUtils;
using System.Windows.Navigation;

namespace SyreFen.Views
{
  /// <summary>
  /// Displays a HTML splashscreen to the user
  /// </summary>
  internal partial class SplashWindow : Window
  {
    /// <summary>
    /// The id's first capture group from the path; it stays null when the path has no match. It is
    /// the value checked against and written to the registry.
    /// </summary>
    string splashId;
    /// <summary>
    /// Filled from the name/value pairs; a non-empty caption makes ShowSplash create the matching
    /// control and wrap the browser in a grid.
    /// </summary>
    string checkBoxText;
    string buttonText;
    // The web browser control used to show the HTML splash screen
    WebBrowser browser;
    /// <summary>
    /// Created only when a caption is present. checkBox stays null otherwise, which is why OnClosed
    /// and CloseSplash test it before reading IsChecked.
    /// </summary>
    Grid grid;
    CheckBox checkBox;
    Button button;

    /// <summary>
    /// Default constructor
    /// </summary>
    public SplashWindow()
    {
      JGHHLPOEPGKIEHFGGBENOCLKFFPKDCCLNLGO.DGKPAOFAHGPANBKCELJHMGDBPFIKHLIACGPJ.BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP();
      AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(this);
    }

    /// <summary>
    /// Starts the display of the HTML splash screen
    /// </summary>
    /// <param name="path">The path to the HTML file or a URL</param>
    /// <returns>The result of the dialog, false if the splash screen was not shown</returns>
    public bool? ShowSplash(string path)
    {
      // The id comes from the path itself, before any download, so a page that was already
      // remembered is skipped without fetching it.
      Match idMatch = Regex.Match(path, GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18396));
      if (idMatch.Success)
      {
        splashId = idMatch.Groups[1].Value;
        // The key and value name are the same ones CloseSplash and OnClosed write to. A listed id
        // closes the window unshown and returns false. With no id match this check is skipped
        // entirely.
        if (AppHelper.Instance.ExistsInRegistryMultiString(GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18428), GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18448), splashId))
        {
          Close();
          return false;
        }
      }
      // DownloadHtml returns an empty string on any exception, so a failed download and an empty
      // page both end here with the window closed and false returned.
      string html = DownloadHtml(path);
      if (String.IsNullOrEmpty(html))
      {
        Close();
        Trace.WriteLine(String.Format(GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18466), path), GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18500));
        return false;
      }
      // Every match of this pattern is removed before anything else is parsed. The title,
      // background and pairs are therefore searched in the stripped text, and the browser renders
      // that same text.
      html = Regex.Replace(html, GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18556), "");
      // Attached only after the early exits above, so those Close calls never reach OnClosed.
      Closed += OnClosed;
      Match titleMatch = Regex.Match(html, GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18590));
      if (titleMatch.Success)
      {
        Title = titleMatch.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18682)].Value;
      }
      else
      {
        // With no title in the page, the main window's title is reused, so a main window must
        // exist; Owner relies on it too.
        Title = Application.Current.MainWindow.Title;
      }
      // These defaults are set before the pair loop, so any pair can override them. For example, a
      // style pair with value 0 replaces SingleBorderWindow with None.
      ResizeMode = ResizeMode.CanResize;
      WindowStyle = WindowStyle.SingleBorderWindow;
      Owner = Application.Current.MainWindow;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      KeyDown += OnKeyDown;
      string background = null;
      // A later background pair in the loop replaces whatever this match found.
      Match backgroundMatch = Regex.Match(html, GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18696));
      if (backgroundMatch.Success)
      {
        background = backgroundMatch.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18770)].Value;
      }
      // Collected here but applied only when the startup location ends up Manual.
      double top = 0.0;
      double left = 0.0;
      // Each match supplies a name group and a value group, and each pair is traced. The name is
      // compared against a fixed set of names; unknown names are ignored, and a repeated name
      // overwrites the earlier value. Int32.Parse, Double.Parse and Boolean.Parse throw on
      // malformed values, and nothing here catches that, so the exception leaves ShowSplash.
      foreach (Match meta in Regex.Matches(html, GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18788)))
      {
        Trace.WriteLine( GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18914)+meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value + GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18934) + meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        if (meta.Groups[ GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18974))
        {
          Width = Int32.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18988))
        {
          MinWidth = Int32.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19008))
        {
          MaxWidth =Int32.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19028))
        {
          Height =Int32.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19044))
        {
          MinHeight = Int32.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19066))
        {
          MaxHeight =Int32.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19088))
        {
          // The integer is cast straight to the enum with no range check. For example, 0 gives
          // WindowStyle.None and 3 gives ToolWindow.
          WindowStyle = (WindowStyle)Int32.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19114))
        {
          ResizeMode = (ResizeMode)Int32.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19138))
        {
          // Boolean.Parse accepts only "true" or "false", in any letter case.
          ShowInTaskbar = Boolean.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19168))
        {
          checkBoxText = meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value;
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19198))
        {
          buttonText = meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value;
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19224))
        {
          // The value is the enum's number: 0 is Manual, which is the only setting that makes the
          // top and left pairs take effect.
          WindowStartupLocation = (WindowStartupLocation)Int32.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if ( meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19270))
        {
          // Parsed as a double into the local, not into Left; it is applied after the loop.
          left = Double.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19282))
        {
          top = Double.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19292))
        {
          // The integer maps to WindowState by number: 0 Normal, 1 Minimized, 2 Maximized.
          WindowState = (WindowState) Int32.Parse(meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value);
        }
        else if (meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18926)].Value == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19318))
        {
          background = meta.Groups[GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18956)].Value;
        }
      }
      // A negative offset counts back from the far edge of the work area, using the Height and
      // Width set by the pairs. For example, a work-area height of 1040, Height 300 and top -20
      // give Top = 1040 - 300 - 20 = 720.
      if (WindowStartupLocation == WindowStartupLocation.Manual)
      {
        if (top < 0.0)
        {
          top = SystemParameters.WorkArea.Height - Height + top;
        }
        Top = top;
        if (left < 0.0)
        {
          left = SystemParameters.WorkArea.Width - Width + left;
        }
        Left = left;
      }
      // A borderless window with no button has no title bar, and Alt+F4 is swallowed by OnKeyDown.
      // The page must therefore contain one of the two fragment strings that OnNavigating acts on;
      // otherwise the splash is abandoned and false returned.
      bool hasCloseLink = false;
      if (String.IsNullOrEmpty(buttonText) && WindowStyle == WindowStyle.None)
      {
        if (html.Contains( GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19352))||html.Contains( GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19368)))
        {
          hasCloseLink = true;
        }
        if (!hasCloseLink )
        {
          Trace.WriteLine( GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19400),GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18500));
          // OnClosed is already attached here, but checkBox is still null, so nothing is recorded.
          Close();
          return false;
        }
      }
      // Navigating is hooked before NavigateToString, so links clicked in the loaded page reach
      // OnNavigating.
      browser = new WebBrowser();
      browser.Navigating += OnNavigating;
      browser.NavigateToString(html);
      if (!String.IsNullOrEmpty(checkBoxText) || !String.IsNullOrEmpty(buttonText))
      {
        grid = new Grid();
        // Only a background starting with this prefix is turned into a brush.
        // BrushConverter.ConvertFrom throws on text it cannot parse.
        if (!String.IsNullOrEmpty(background)
        && background.StartsWith(GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19518)))
        {
          BrushConverter brushConverter = new BrushConverter();
          grid.Background = (Brush) brushConverter.ConvertFrom(background);
        }
       // The star row gives the browser all the space the auto-sized control row does not need.
       // The browser goes in row 0, the controls in row 1.
       RowDefinition contentRow = new RowDefinition();
       contentRow.Height = new GridLength(1, GridUnitType.Star);
        Grid.SetRow(browser, 0);
        grid.RowDefinitions.Add(contentRow);

        RowDefinition buttonRow = new RowDefinition();
        buttonRow.Height = new GridLength(1, GridUnitType.Auto);
        grid.RowDefinitions.Add(buttonRow);

        if (!String.IsNullOrEmpty(buttonText))
        {
          // The button is right-aligned and the checkbox left-aligned in the same row, so both fit
          // side by side.
          button = new Button();
          button.Content = buttonText;
          button.MinWidth = 50;
          button.Margin = new Thickness(8,5,8,5);
          button.VerticalAlignment = VerticalAlignment.Center;
          button.HorizontalAlignment = HorizontalAlignment.Right;
          // The click path calls CloseSplash with okClicked false, so only the checkbox decides
          // whether the id is remembered.
          button.Click += OnButtonClick;
          Grid.SetRow(button, 1);
          grid.Children.Add(button);
        }

        if (!String.IsNullOrEmpty(checkBoxText))
        {
          checkBox = new CheckBox();
          checkBox.Content = checkBoxText;
          checkBox.Margin = new Thickness(8,5,8,5);
          checkBox.VerticalAlignment = VerticalAlignment.Center;
          checkBox.HorizontalAlignment = HorizontalAlignment.Left;
          Grid.SetRow(checkBox, 1);
          grid.Children.Add(checkBox);
        }
        // Added after the controls; the row set earlier keeps it in the upper row.
        grid.Children.Add(browser);
        Content = grid;
      }
      else
      {
        Content = browser;
      }
      // Blocks until the window closes, whether through the button, a fragment link, CloseSplash
      // or the title bar.
      return ShowDialog();
    }

    /// <summary>
    /// Closes the window when the button has been clicked
    /// </summary>
    /// <param name="sender">The calling object</param>
    /// <param name="e">The data for the event</param>
    private void OnButtonClick(object sender, RoutedEventArgs e)
    {
      // Uses the default okClicked of false.
      CloseSplash();
    }

    /// <summary>
    /// Remembers the splash screen when the checkbox is checked on closing
    /// </summary>
    /// <param name="sender">The caller object</param>
    /// <param name="e">The data for the event</param>
    private void OnClosed(object sender, EventArgs e)
    {
      // Runs on every close after the subscription in ShowSplash, including the title-bar close,
      // so a ticked checkbox is recorded however the window closes. On one close through
      // CloseSplash with the box ticked, both this handler and CloseSplash call
      // AddRegistryMultiString with the same id.
      if (checkBox != null && checkBox.IsChecked == true)
      {
        AppHelper.Instance.AddRegistryMultiString( GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18428) , GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18448) , splashId);
      }
    }

    /// <summary>
    /// Prevents the user from closing the window with Alt+F4
    /// </summary>
    /// <param name="sender">The caller object</param>
    /// <param name="e">The key data for the event</param>
    private void OnKeyDown(object sender, KeyEventArgs e)
    {
      // Alt+F4 arrives as a system key, so the real key is in SystemKey rather than Key. The
      // modifier test needs Alt alone, so Ctrl+Alt+F4 is not caught. Marking the event handled
      // stops the close.
      if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.F4)
      {
        e.Handled = true;
      }
    }

    /// <summary>
    /// Downloads the html file
    /// </summary>
    /// <param name="path">The path to the html file</param>
    /// <returns>The HTML code</returns>
    private string DownloadHtml(string path)
    {
      try
      {
        // WebClient accepts local file paths as well as URLs. The result is decoded as UTF-8.
        using (WebClient client = new WebClient())
        {
          client.Encoding = Encoding.UTF8;
          return client.DownloadString(path);
        }
      }
      catch (Exception ex)
      {
        // Any failure is traced with the path and the exception message, then control falls
        // through to the empty-string return.
        Trace.WriteLine(String.Format(GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19524),path,ex.Message), GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18500));
      }
      return string.Empty;
    }

    /// <summary>
    /// Closes the window gracefully
    /// </summary>
    /// <param name="okClicked">Is the window closing because OK has been clicked?</param>
    public void CloseSplash(bool okClicked=false)
    {
      // okClicked true forces the id to be remembered. Otherwise the checkbox state decides, and
      // with no checkbox nothing is written.
      bool remember = okClicked;
      if (!remember && checkBox != null)
      {
        remember = checkBox.IsChecked == true;
      }
      if (remember)
      {
        AppHelper.Instance.AddRegistryMultiString( GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18428) , GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(18448) , splashId);
      }
      // Brings the main window back to the front after the modal splash; this is skipped when this
      // window is itself the main window.
      if (!this.Equals(Application.Current.MainWindow))
      {
        Application.Current.MainWindow.Activate();
      }
      Close();
    }

    /// <summary>
    /// Checks for specific links and in that case closes the dialog
    /// </summary>
    /// <param name="sender">The caller object</param>
    /// <param name="e">Data for the event</param>
    private void OnNavigating(object sender, NavigatingCancelEventArgs e)
    {
      // Only navigations that carry a URI are examined; the navigation itself is never cancelled
      // here.
      if (e.Uri != null)
      {
        // The first fragment closes while respecting the checkbox. The second closes and always
        // remembers the id. These are the same two strings ShowSplash requires for a borderless
        // window with no button.
        if (e.Uri.Fragment == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19352))
        {
          CloseSplash(false);
        }
        else if (e.Uri.Fragment == GNLMOCJGBDCGBMDKABJLMLFNKDHCIPNFPHFN.KDCBGDCBCAPMLPPKAJEJHDAMKOBGHJMHFHOJ.IPKPDNAAIIMNGNAIJCBMICEIOHNCJBCNFEJN(19368))
        {
          CloseSplash(true);
        }
      }
    }
  }
}
