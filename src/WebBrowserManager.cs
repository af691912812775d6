/*
 * Tracks one WebBrowser window at a time and opens windows on request. With no tracked window,
 * GetOrCreateWebBrowser creates and shows one, using an empty URL if none is given. With a tracked
 * window, a non-empty URL opens a new window that becomes the tracked one. The Closed handler
 * forgets the reference only when the closing window is the tracked one, and Navigate and
 * CloseWebBrowser both work through this single field.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixnenex
{
    internal class WebBrowserManager
    {
        /// <summary>
        /// The one window currently tracked; it is null before the first call and after that window
        /// closes.
        /// </summary>
        private WebBrowser _webBrowser;

        // Метод открытия другой формы на которой будет WebView2
        public WebBrowser GetOrCreateWebBrowser(string url = null, bool fullScreen = false, bool showInTaskbar = true,
            WindowStartupLocation startupLocation = WindowStartupLocation.CenterScreen)
        {
            if (_webBrowser == null)
            {
                _webBrowser = new WebBrowser(url ?? "");
                _webBrowser.ShowInTaskbar = showInTaskbar;
                _webBrowser.WindowStartupLocation = startupLocation;
                _webBrowser.Closed += WebBrowserWindow_Closed;
                _webBrowser.Show();
            }
            else
            {
                // With a tracked window and a URL, the earlier window stays open but is no longer
                // referenced. With no URL, the tracked window is returned unchanged.
                if (!string.IsNullOrEmpty(url))
                {
                    _webBrowser = new WebBrowser(url);
                    _webBrowser.ShowInTaskbar = showInTaskbar;
                    _webBrowser.WindowStartupLocation = startupLocation;
                    _webBrowser.Closed += WebBrowserWindow_Closed;
                    _webBrowser.Show();
                }
            }

            return _webBrowser;
        }

        private void WebBrowserWindow_Closed(object sender, EventArgs e)
        {
            // Windows that were replaced still raise Closed. The reference check keeps their
            // closing from clearing the field that now points at a newer window.
            if (ReferenceEquals(sender, _webBrowser))
                _webBrowser = null;
        }

        public void Navigate(string url)
        {
            // Always goes through GetOrCreateWebBrowser, so a non-empty URL opens a new window
            // even when one is already tracked.
            GetOrCreateWebBrowser(url);
        }

        // Метод закрытия WebBrowser
        public void CloseWebBrowser()
        {
            if (_webBrowser != null)
            {
                // Close raises Closed, which already clears the field through the handler. Setting
                // it to null here as well leaves it cleared either way.
                _webBrowser.Close();
                _webBrowser = null;
            }
        }
    }
}
