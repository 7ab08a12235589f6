/*
 * Shared base for view models, giving ReactiveUI property-change notification.
 */
using ReactiveUI;

namespace NORMEMEX.ViewModels;

public class ViewModelBase : ReactiveObject
{
    public ViewModelBase() { }
}
