/*
 * Holds the check settings for a content block: a byte range, several summing options, a check
 * type and, for CRC types, a CRC parameter set. It reports changes through two parameterless
 * events. Choosing a check type through SelectItem either clears CrcParam or installs a preset
 * parameter set. The CrcParam setter then recomputes CheckByteCnt and hooks the parameter set's
 * own events. CheckChangedEvent fires after any setting that affects the check result, and
 * CheckCntChangedEvent fires whenever CheckByteCnt is reassigned, so handlers read the properties
 * back to see what changed.
 */
using System;
using Newtonsoft.Json;

namespace publicType
{
  /// <summary>
  /// OptOut serializes every public property not marked JsonIgnore, so the range, the options, the
  /// selection and the CRC parameters are written to JSON, while the derived byte count is not.
  /// </summary>
  [JsonObject(MemberSerialization.OptOut)]
  public class ContentCheckL3 : ViewModelBase
  {
    /// <summary>
    /// Backing delegates for the two events; each is null while nobody listens, which is why every
    /// raise site tests it first.
    /// </summary>
    private ContentCheckL3.CheckCntChangedHandle _CheckCntChanged;
    private ContentCheckL3.CheckChangedHandle _CheckChanged;
    private int _RangStart;
    private int _RangEnd;
    private bool _Comb16;
    private bool _CycleCarry;
    private bool _OnesComp;
    private bool _TwosComp;
    /// <summary>
    /// Null for SUM, XOR and SUM16; for CRC types it holds the parameter set whose width decides
    /// the check byte count.
    /// </summary>
    private ContentCrcParamSetL4 _CrcParam;
    private CheckTypeDef _SelectItem;
    /// <summary>
    /// Starts at 1, which is the count UpdateCheckByteCnt gives when there is no CRC parameter set
    /// and the selection is not SUM16.
    /// </summary>
    private int _CheckByteCnt = 1;

    public event ContentCheckL3.CheckCntChangedHandle CheckCntChangedEvent
    {
      add
      {
        // Lock-free subscribe: combine the handler into a snapshot and publish the result with
        // CompareExchange. If another thread replaced the field in between, the exchange returns
        // the newer list, and the loop retries with it so no concurrent add or remove is lost.
        ContentCheckL3.CheckCntChangedHandle hhandle = this._CheckCntChanged;
        ContentCheckL3.CheckCntChangedHandle comparand;
        do
        {
          comparand = hhandle;
          ContentCheckL3.CheckCntChangedHandle checkCntChangedHandle = (ContentCheckL3.CheckCntChangedHandle) Delegate.Combine(comparand, value);
          hhandle = System.Threading.Interlocked.CompareExchange<ContentCheckL3.CheckCntChangedHandle>(ref this._CheckCntChanged, checkCntChangedHandle, comparand);
        }
        while (hhandle != comparand);
      }
      remove
      {
        // Same retry loop as add, using Delegate.Remove; removing a handler that was never added
        // leaves the list unchanged.
        ContentCheckL3.CheckCntChangedHandle hhandle = this._CheckCntChanged;
        ContentCheckL3.CheckCntChangedHandle comparand;
        do
        {
          comparand = hhandle;
          ContentCheckL3.CheckCntChangedHandle checkCntChangedHandle = (ContentCheckL3.CheckCntChangedHandle) Delegate.Remove(comparand, value);
          hhandle = System.Threading.Interlocked.CompareExchange<ContentCheckL3.CheckCntChangedHandle>(ref this._CheckCntChanged, checkCntChangedHandle, comparand);
        }
        while (hhandle != comparand);
      }
    }

    public event ContentCheckL3.CheckChangedHandle CheckChangedEvent
    {
      add
      {
        // Same lock-free pattern, applied to the check-changed listeners.
        ContentCheckL3.CheckChangedHandle hhandle = this._CheckChanged;
        ContentCheckL3.CheckChangedHandle comparand;
        do
        {
          comparand = hhandle;
          ContentCheckL3.CheckChangedHandle checkChangedHandle = (ContentCheckL3.CheckChangedHandle) Delegate.Combine(comparand, value);
          hhandle = System.Threading.Interlocked.CompareExchange<ContentCheckL3.CheckChangedHandle>(ref this._CheckChanged, checkChangedHandle, comparand);
        }
        while (hhandle != comparand);
      }
      remove
      {
        ContentCheckL3.CheckChangedHandle hhandle = this._CheckChanged;
        ContentCheckL3.CheckChangedHandle comparand;
        do
        {
          comparand = hhandle;
          ContentCheckL3.CheckChangedHandle checkChangedHandle = (ContentCheckL3.CheckChangedHandle) Delegate.Remove(comparand, value);
          hhandle = System.Threading.Interlocked.CompareExchange<ContentCheckL3.CheckChangedHandle>(ref this._CheckChanged, checkChangedHandle, comparand);
        }
        while (hhandle != comparand);
      }
    }

    /// <summary>
    /// Derived from SelectItem and CrcParam by UpdateCheckByteCnt, so it is kept out of JSON.
    /// </summary>
    [JsonIgnore]
    public int CheckByteCnt
    {
      get => this._CheckByteCnt;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set
      {
        // CheckCntChangedEvent is raised after every assignment, even when the value is unchanged,
        // since UpdateCheckByteCnt reassigns the count on each recalculation.
        this.MutateVerbose<int>(ref this._CheckByteCnt, value, this.RaisePropertyChanged());
        if (this._CheckCntChanged == null)
          return;
        this._CheckCntChanged();
      }
    }

    public int RangStart
    {
      get => this._RangStart;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set
      {
        // The range and option setters notify CheckChanged listeners only after the new value is
        // stored, so a listener that recalculates the check sees the new setting.
        this.MutateVerbose<int>(ref this._RangStart, value, this.RaisePropertyChanged());
        if (this._CheckChanged == null)
          return;
        this._CheckChanged();
      }
    }

    public int RangEnd
    {
      get => this._RangEnd;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set
      {
        this.MutateVerbose<int>(ref this._RangEnd, value, this.RaisePropertyChanged());
        if (this._CheckChanged == null)
          return;
        this._CheckChanged();
      }
    }

    public bool Comb16
    {
      get => this._Comb16;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set
      {
        this.MutateVerbose<bool>(ref this._Comb16, value, this.RaisePropertyChanged());
        if (this._CheckChanged == null)
          return;
        this._CheckChanged();
      }
    }

    public bool CycleCarry
    {
      get => this._CycleCarry;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set
      {
        this.MutateVerbose<bool>(ref this._CycleCarry, value, this.RaisePropertyChanged());
        if (this._CheckChanged == null)
          return;
        this._CheckChanged();
      }
    }

    public bool OnesComp
    {
      get => this._OnesComp;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set
      {
        this.MutateVerbose<bool>(ref this._OnesComp, value, this.RaisePropertyChanged());
        // Ones' and twos' complement exclude each other, so turning one on clears the other. The
        // inner setter receives false and does not call back here, but it raises CheckChanged
        // itself, so turning OnesComp on notifies listeners twice.
        if (value)
          this.TwosComp = false;
        if (this._CheckChanged == null)
          return;
        this._CheckChanged();
      }
    }

    public bool TwosComp
    {
      get => this._TwosComp;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set
      {
        this.MutateVerbose<bool>(ref this._TwosComp, value, this.RaisePropertyChanged());
        // Mirror of the OnesComp rule; the nested OnesComp = false raises one extra CheckChanged
        // before this setter raises its own.
        if (value)
          this.OnesComp = false;
        if (this._CheckChanged == null)
          return;
        this._CheckChanged();
      }
    }

    public ContentCrcParamSetL4 CrcParam
    {
      get => this._CrcParam;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set
      {
        this.MutateVerbose<ContentCrcParamSetL4>(ref this._CrcParam, value, this.RaisePropertyChanged());
        // Both branches recompute CheckByteCnt, and with it CheckCntChanged. This setter raises no
        // CheckChanged of its own and leaves that to SelectItem or to the parameter set's events.
        if (this._CrcParam != null)
        {
          // The presets are built with object initializers, so their Width is set before these
          // handlers are attached. This explicit call is what sizes the count for a newly assigned
          // set.
          this.UpdateCheckByteCnt();
          // After assignment, width edits re-run UpdateCheckByteCnt, and edits to any other CRC
          // parameter are forwarded to CheckChanged listeners by the handler below.
          this._CrcParam.WidthChangedEvent += new ContentCrcParamSetL4.WidthChangedHandle(this.UpdateCheckByteCnt);
          this._CrcParam.OtherChangedEvent += new ContentCrcParamSetL4.OtherChangedHandle(() =>
          {
            if (this._CheckChanged == null)
              return;
            this._CheckChanged();
          });
        }
        else
          this.UpdateCheckByteCnt();
      }
    }

    public CheckTypeDef SelectItem
    {
      get => this._SelectItem;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set
      {
        this.MutateVerbose<CheckTypeDef>(ref this._SelectItem, value, this.RaisePropertyChanged());
        // CrcParam is assigned after _SelectItem has been stored. This order matters because
        // UpdateCheckByteCnt, run from the CrcParam setter, reads _SelectItem to tell SUM16 from SUM or XOR.
        switch (value)
        {
          // Sum and XOR checks use no CRC parameters. Clearing CrcParam resets the count: for
          // example, switching from CRC32 (4 bytes) gives 2 for SUM16 and 1 for SUM or XOR.
          case CheckTypeDef.SUM:
          case CheckTypeDef.XOR:
          case CheckTypeDef.SUM16:
            this.CrcParam = null;
            break;
          // The preset CRC parameter sets follow. Width sets the check byte count through
          // UpdateCheckByteCnt, and Init and XorOut are given within that width.
          case CheckTypeDef.CRC8:
            this.CrcParam = new ContentCrcParamSetL4()
            {
              Width = 8,
              Poly = 7U,
              Init = 0U,
              XorOut = 0U,
              RefIn = false,
              RefOut = false
            };
            break;
          case CheckTypeDef.CRC8_ITU:
            this.CrcParam = new ContentCrcParamSetL4()
            {
              Width = 8,
              Poly = 7U,
              Init = 0U,
              XorOut = 85U,
              RefIn = false,
              RefOut = false
            };
            break;
          case CheckTypeDef.CRC8_ROHC:
            // byte.MaxValue (255) sets all 8 bits as the start value; the 16- and 32-bit presets
            // use ushort.MaxValue and uint.MaxValue the same way for all-ones values.
            this.CrcParam = new ContentCrcParamSetL4()
            {
              Width = 8,
              Poly = 7U,
              Init = byte.MaxValue,
              XorOut = 0U,
              RefIn = true,
              RefOut = true
            };
            break;
          case CheckTypeDef.CRC8_MAXIM:
            this.CrcParam = new ContentCrcParamSetL4()
            {
              Width = 8,
              Poly = 49U,
              Init = 0U,
              XorOut = 0U,
              RefIn = true,
              RefOut = true
            };
            break;
          case CheckTypeDef.CRC16_MAXIM:
            this.CrcParam = new ContentCrcParamSetL4()
            {
              Width = 16,
              Poly = 32773U,
              Init = 0U,
              XorOut = 65535U,
              RefIn = true,
              RefOut = true
            };
            break;
          case CheckTypeDef.CRC16_USB:
            this.CrcParam = new ContentCrcParamSetL4()
            {
              Width = 16,
              Poly = 32773U,
              Init = ushort.MaxValue,
              XorOut = ushort.MaxValue,
              RefIn = true,
              RefOut = true
            };
            break;
          case CheckTypeDef.CRC16_MODBUS:
            this.CrcParam = new ContentCrcParamSetL4()
            {
              Width = 16,
              Poly = 32773U,
              Init = ushort.MaxValue,
              XorOut = 0U,
              RefIn = true,
              RefOut = true
            };
            break;
          case CheckTypeDef.CRC16_CCITT:
            this.CrcParam = new ContentCrcParamSetL4()
            {
              Width = 16,
              Poly = 4129U,
              Init = 0U,
              XorOut = 0U,
              RefIn = true,
              RefOut = true
            };
            break;
          case CheckTypeDef.CRC16_XMODEM:
            this.CrcParam = new ContentCrcParamSetL4()
            {
              Width = 16,
              Poly = 4129U,
              Init = 0U,
              XorOut = 0U,
              RefIn = false,
              RefOut = false
            };
            break;
          case CheckTypeDef.CRC32:
            this.CrcParam = new ContentCrcParamSetL4()
            {
              Width = 32,
              Poly = 79764919U,
              Init = uint.MaxValue,
              XorOut = uint.MaxValue,
              RefIn = true,
              RefOut = true
            };
            break;
          // Custom keeps whatever parameter set is current, so a preset chosen earlier becomes the
          // editable starting point. It creates a new set, with the same values as the CRC8
          // preset, only when none exists, for instance after SUM, XOR or SUM16.
          case CheckTypeDef.CRC_CUSTOM:
            if (this.CrcParam == null)
            {
              this.CrcParam = new ContentCrcParamSetL4()
              {
                Width = 8,
                Poly = 7U,
                Init = 0U,
                XorOut = 0U,
                RefIn = false,
                RefOut = false
              };
              break;
            }
            break;
          // An unrecognised value is still stored through MutateVerbose, but the setter returns
          // before notifying, and CrcParam is left as it was.
          default:
            return;
        }
        // For the preset types the CrcParam assignment has already raised CheckCntChanged, so
        // count listeners hear first and check listeners second. For CRC_CUSTOM with an existing
        // set, only this event fires.
        if (this._CheckChanged == null)
          return;
        this._CheckChanged();
      }
    }

    /// <summary>
    /// Called from the CrcParam setter, and through WidthChangedEvent whenever the current set's
    /// width changes. It reads _SelectItem only when no CRC set is present.
    /// </summary>
    private void UpdateCheckByteCnt()
    {
      if (this._CrcParam == null)
      {
        if (this._SelectItem == CheckTypeDef.SUM16)
          this.CheckByteCnt = 2;
        else
          this.CheckByteCnt = 1;
      }
      else
      {
        byte width = this._CrcParam.Width;
        // Widths 16 and 32 map to 2 and 4 bytes, and every other width falls back to 1. For
        // example, the CRC32 preset gives 4 and the 8-bit presets give 1.
        if (width > 4)
        {
          if (width == 16)
            this.CheckByteCnt = 2;
          else if (width == 32)
            this.CheckByteCnt = 4;
          else
            this.CheckByteCnt = 1;
        }
        else
          this.CheckByteCnt = 1;
      }
    }

    /// <summary>
    /// Raised by the range, option and selection setters, and by the current parameter set's
    /// OtherChangedEvent.
    /// </summary>
    public delegate void CheckChangedHandle();

    /// <summary>
    /// Raised only by the CheckByteCnt setter.
    /// </summary>
    public delegate void CheckCntChangedHandle();
  }
}
