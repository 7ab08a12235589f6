/*
 * Contract for a view that writes asynchronously, reads, saves, loads, binds a host Avalonia
 * window and reports BasicInfo.
 */
using Avalonia.Controls;

using NORMEMEX.Common.Product;

using System.Threading.Tasks;

namespace NORMEMEX.ViewModels;

public interface IInterfaceView
{
    Task OnWrite();

    void OnRead();

    void OnSave();

    void OnLoad();

    void SetWindow(Window hostWnd);

    BasicInfo GetBasicInfo();
}
