/*
 * Common base for view models, supplying ObservableObject's property-change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SmartProtocol5.ViewModels;

public class ViewModelBase : ObservableObject
{
}
