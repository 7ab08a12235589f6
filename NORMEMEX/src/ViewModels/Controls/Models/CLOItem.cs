/*
 * Holds one reactive row with a time and a percentage, plus error flags and bounds. Setting either
 * value stores it, turns null into a default, then passes the item to the assigned check delegate.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.Controls.Models;

public class CLOItem : ReactiveObject
{
    private int? _Time = 0;
    private int? _Percentage = 0;

    #region Index
    [Reactive]
    public int Index
    {
        get;
        set;
    }
    #endregion

    #region HasError
    [Reactive]
    public bool HasError
    {
        get;
        set;
    }
    #endregion

    #region HasRangeError
    [Reactive]
    public bool HasRangeError
    {
        get;
        set;
    }
    #endregion

    #region IsDisabled
    [Reactive]
    public bool IsDisabled
    {
        get;
        set;

    }
    #endregion

    #region Minimun
    [Reactive]
    public int Minimun
    {
        get;
        set;
    }
    #endregion

    #region Maximun
    [Reactive]
    public int Maximun
    {
        get;
        set;
    }
    #endregion

    #region CheckDelagate
    public ErrorCheckDelagate CheckDelagate { get; set; }

    #endregion

    #region Time

    public int? Time
    {
        get
        {
            return _Time;
        }
        set
        {
            // A null Time is stored as 0. If it is already 0, it is first set to 1 so
            // notifications fire even though the value ends at 0 (0 → 1 → 0).
            if (value == null)
            {
                if (_Time == 0)
                {
                    this.RaiseAndSetIfChanged(ref _Time, 1);
                }

                this.RaiseAndSetIfChanged(ref _Time, 0);

            }
            else
            {
                this.RaiseAndSetIfChanged(ref _Time, value);

            }

            // Runs after every assignment, null or not, so the delegate sees the stored value.
            CheckDelagate?.Invoke(this);
        }
    }

    #endregion

    #region Percentage

    public int? Percentage
    {
        get
        {
            return _Percentage;
        }
        set
        {
            if (value == null)
            {
                // Same reset as Time, but toward Minimun; with Minimun 0 this gives 0 → 1 → 0.
                if (_Percentage == this.Minimun)
                {
                    this.RaiseAndSetIfChanged(ref _Percentage, this.Minimun + 1);
                }

                this.RaiseAndSetIfChanged(ref _Percentage, this.Minimun);

            }
            else
            {
                this.RaiseAndSetIfChanged(ref _Percentage, value);

            }

            CheckDelagate?.Invoke(this);
        }
    }

    #endregion

    #region CONSTRUCTOR

    public CLOItem(int index, int time, int percentage)
    {
        // Bounds are set before Percentage, whose null handling reads Minimun. CheckDelagate is
        // still unset here, so no check runs.
        Minimun = 0;
        Maximun = 100;
        Index = index;
        Time = time;
        Percentage = percentage;
    }

    #endregion
}
