/*
 * Defines a base class for the device interface, and every virtual member returns a neutral
 * default: false, 0, an empty string or null. A subclass overrides only the operations its
 * hardware supports, and the rest keep these defaults. Callers must test the array and object
 * results for null before using them.
 */
using System;



namespace Shared
{
  public class NaviApplicationBase
  {
    public virtual bool LoadNewChpArray(GroupCheckPoint[] newchparray)
    {
      return false;
    }
    public virtual int GetMsgState()
    {
      return 0;
    }

    public virtual string GetMessage()
    {
      return "";
    }

    public virtual bool SendMessage(byte[] buffer, int count)
    {
      return false;
    }

    /// <summary>
    /// Returns null rather than an empty array, so a caller can tell that no input set is available
    /// apart from an input set with no entries.
    /// </summary>
    public virtual bool[] GetArrayDiscreteInput()
    {
      // результат для проверки на null
      return null;
    }
    public virtual bool GetDiscreteInput(int index)
    {
      return false;
    }
    public virtual bool SetDiscreteOutput(int index, bool state)
    {
      return false;
    }
    public virtual int[] GetArrayAnalogInput()
    {
      // результат для проверки на null
      return null;
    }
    public virtual int GetAnalogInput(int index)
    {
      return 0;
    }
    public virtual int GetCounter(int index)
    {
      return 0;
    }
    /// <summary>
    /// Returns the integer literal 0, which converts to 0.0 as a Double.
    /// </summary>
    public virtual Double Get1WireT(int index)
    {
      return 0;
    }
    public virtual int[] GetArrayLLS()
    {
      // результат для проверки на null
      return null;
    }
    public virtual int GetLLS(int index)
    {
      return 0;
    }
    public virtual bool SendRS485(byte[] buffer, int count)
    {
      return false;
    }
    public virtual byte[] WaitRS485Answer()
    {
      // результат для проверки на null
      return null;
    }

    /// <summary>
    /// Returns null unless overridden, so a caller must check the result before reading Lat or Lng.
    /// </summary>
    public virtual TheTrackData GetGPS()
    {
      // результат для проверки на null
      return null;
    }
  }
}
