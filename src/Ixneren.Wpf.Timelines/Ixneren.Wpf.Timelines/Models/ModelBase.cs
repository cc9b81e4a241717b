/*
 * Common base for models, supplying ObservableObject's property change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Ixneren.Wpf.Timelines.Models
{
  public class ModelBase : ObservableObject
  {
  }
}
