// Stand-in for ReactiveUI.Fody's [Reactive]: marks an auto-property that the ReactiveUI weaver (stubs/ReactiveUI.Fody/Weaver) makes raise change notification.
namespace ReactiveUI.Fody.Helpers;

[AttributeUsage(AttributeTargets.Property)]
public sealed class ReactiveAttribute : Attribute
{
}
