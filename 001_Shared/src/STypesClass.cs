/*
 * Holds the plain data types that the modules share: received messages, device input snapshots,
 * coordinates, track points, check-point groups and track files. A GroupCheckPoint holds arrays of
 * CheckPoint, and each CheckPoint holds LatLonDouble vertices. A GroupTrackData holds an array of
 * TheTrackData points. Apart from AgMessageClass, which sets its fields in its constructor, these
 * classes are plain field containers or do their work only when constructed.
 */
using System;
using System.Drawing;


namespace Shared
{
 public enum AgMessageType 
 {
  SimpleMessage,
  ChpMessage
 }

 public class AgMessageClass
 {
   public string _AgMessage; // Само сообщение
   public DateTime _Arrived; // Время поступления (приема) сообщения
   public int _PartNumber; //  Номер части для  потокового  приема GPRS,  1  – если честное сообщение  (если ненулевое – из нескольких частей)
   public int _PartsTotal; //  Общее  число  частей  для  потокового  приема  GPRS,  0  -  если честное сообщение   (если    ненулевое,    должно   быть   >=2,    так   как   при    приеме сообщения число частей =1 будет передаваться как 0)
   public AgMessageType _mtype; //Типо сообщения - простое или оценка КТ.
  
   /// <summary>
   /// Stamps _Arrived with the local time at construction, so building the object on receipt
   /// records the arrival time. The part fields start at 0, which marks a single whole message.
   /// </summary>
   public AgMessageClass()
   {
     _PartNumber = _PartsTotal = 0;
     _mtype = AgMessageType.SimpleMessage;
     _Arrived = DateTime.Now;
     _AgMessage = "";
    }
 }

  public class StateDeviceAG
   {
    public int SerialDevice; //Серийный номер устройства
    public bool[] DiscreteInputs;
    public int [] AnalogInputs; //В миливольтах
    public int [] LLSLevel; //В миливольтах

   }


  public class LatLonDouble
  {
    public double Latitude;
    public double Longitude;
  }

  public class TheTrackData
  {
    public double Lat;
    public double Lng;
    public DateTime datatime;
    public double Speed; //Скорость
    public double DirectionCourse; //Курс
    public bool TrackBreak; //true - Тут заканчивается траектория

    /// <summary>
    /// Leaves datatime at default(DateTime) and Speed and DirectionCourse at 0.
    /// </summary>
    public TheTrackData(double lat, double lon)
    {
      Lat = lat;
      Lng = lon;
      TrackBreak = false;
    }

    public TheTrackData(double lat, double lon, DateTime dt, double speed, double azimut)
    {
      Lat = lat;
      Lng = lon;
      datatime = dt;
      Speed = speed;
      DirectionCourse = azimut;
      TrackBreak = false;
    }

    /// <summary>
    /// Rebuilding datatime from Ticks keeps the same instant, but the Kind becomes Unspecified. A
    /// null argument throws NullReferenceException.
    /// </summary>
    public TheTrackData(TheTrackData pospoint)
    {
      Lat = pospoint.Lat;
      Lng = pospoint.Lng;
      Speed = pospoint.Speed;
      DirectionCourse = pospoint.DirectionCourse;
      TrackBreak = pospoint.TrackBreak;
      datatime = new DateTime(pospoint.datatime.Ticks);
    }
  }

  public class GroupCheckPoint
  {
    public CheckPoint[] ExternalPoint;
    public CheckPoint[] InternalPoint;
    public string Addr;
    public string IDPT;
    public int TimeRefraction;
    public int ImageIndex;
    public int TypePoint;
    public int SpeedLimit;
    public System.Drawing.Color color;
    public string[] Coment;
    public string ImageNameFile;

    private bool isChecked;

    public bool Checked
    {
      get
      {
        return isChecked;
      }
      set
      {
        isChecked = value;
      }
    }


    private string nameCheckPoint;

    public string NameCheckPoint //Имя груповой КТ
    {
      get
      {
        return nameCheckPoint;
      }
      set
      {
        nameCheckPoint = value;
      }

    }

    /// <summary>
    /// Leaves both point arrays and the name null, and color at its default value.
    /// </summary>
    public GroupCheckPoint() //Создание пустого КТ
    {
      Checked = true;
    }

    /// <summary>
    /// Creates the internal array only when the external count is positive, so (0, 3) leaves both
    /// arrays null and (2, 0) gives two external slots with no internal array. The slots are null
    /// until CheckPoint objects are assigned to them.
    /// </summary>
    public GroupCheckPoint(int CountExternalPoint, int CountInternalPoint, string namechp, Color colorin) //Создание новой КТ
    {
      Checked = true;
      NameCheckPoint = namechp;
      color = colorin;

      if (CountExternalPoint > 0)
      {
        ExternalPoint = new CheckPoint[CountExternalPoint];
        if (CountInternalPoint > 0)
        {
          InternalPoint = new CheckPoint[CountInternalPoint];
        }
        else
        {
          InternalPoint = null;
        }
      }
      else
      {
        InternalPoint = null;
        ExternalPoint = null;
      }
    }
  }

  public class CheckPoint
  {
    public double RadiusMtr;
    public double CenterLng;
    public double CenterLat;
    public LatLonDouble[] MassLatLon;

    /// <summary>
    /// Fills every slot with a new LatLonDouble at (0, 0), so no entry is null. A count of 0 gives
    /// an empty array, and a negative count throws OverflowException. The center coordinates stay
    /// at 0.
    /// </summary>
    public CheckPoint(int count, double rad)
    {
      MassLatLon = new LatLonDouble[count];
      for (int i = 0; i < count; i++)
      {
        MassLatLon[i] = new LatLonDouble();
      }
      RadiusMtr = rad;
    }
  }
  
  public class GroupTrackData
  {
    public string FullPath; //Полный путь
    private string nameFile; //Имя файла

    public string NameFile
    {
      get
      {
        return nameFile;
      }
      set
      {
        nameFile = value;
      }
    }
    public TheTrackData[] ArrayTrack;
    private bool isChecked;
    /// <summary>
    /// Defaults to false because no constructor sets it, unlike GroupCheckPoint, whose constructors
    /// set Checked to true.
    /// </summary>
    public bool Checked
    {
      get
      {
        return isChecked;
      }
      set
      {
        isChecked = value;
      }
    }
  }

  public class AGStateRecordChanged
  {

  }

}
