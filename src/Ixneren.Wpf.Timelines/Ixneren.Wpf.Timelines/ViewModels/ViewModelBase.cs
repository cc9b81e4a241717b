/*
 * Common base for view models, supplying ObservableObject's change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Ixneren.Wpf.Timelines.ViewModels
{
  public class ViewModelBase : ObservableObject
  {
  }
}
