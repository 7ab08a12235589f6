/*
 * Reads and writes through a native pointer, reporting progress by callback and returning
 * OptStatus.
 */
using System;

namespace NORMEMEX.ViewModels.Interfaces;

public interface IIOControl
{
    OptStatus Read(IntPtr pInTag, OptAsyncProgressDelegate progress);
    OptStatus Write(IntPtr pInTag, OptAsyncProgressDelegate progress);

}
