using System.Windows;

namespace Ixneren.Wpf.Timelines
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
  }
}
