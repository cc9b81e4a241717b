/*
 * Code-behind for the About window, which opens a clicked hyperlink outside the application.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace Ixneren.Wpf.Timelines.Views  
{
  /// <summary>
  /// Interaction logic for AboutView.xaml
  /// </summary>
  public partial class AboutView  
  {
    public AboutView()
    {
      InitializeComponent();
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      // Starts the address with the system's default handler; marking the event handled stops
      // WPF's own navigation.
      Process.Start(e.Uri.AbsoluteUri);
      e.Handled = true;
    }
 }  
}
