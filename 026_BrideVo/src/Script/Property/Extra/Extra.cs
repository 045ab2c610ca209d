using static BrideVo.Xml.XmlHelper;
using System;

namespace BrideVo.Script.Property.Extra
{
    /// <summary>
    /// A container of extra script metadata. The base(true) argument is passed through to
    /// XmlSerializable, as it also is for script.
    /// </summary>
    public class Extra : XmlSerializable
    {
        public Extra() : base(true)
        {
        }

        public Extra(Extra rhs) : base(rhs)
        {
        }

        /// <summary>
        /// Removes every child except TotalBar, Maxbb, FirstBarDate, VFID and PrototypeID. The
        /// match is on the exact runtime type, so a subclass of these is removed. Each child must
        /// be an XmlSerializable, or GetType throws on null.
        /// </summary>
        public override void Clear()
        {
            for (int i = 0; i < Count; i++)
            {
                XmlSerializable obj = this[i] as XmlSerializable;
                if (obj.GetType() != typeof(TotalBar)
                 && obj.GetType() != typeof(Maxbb)
                 && obj.GetType() != typeof(FirstBarDate)
                 && obj.GetType() != typeof(VFID)
                 && obj.GetType() != typeof(PrototypeID))
                {
                    // After RemoveAt the next item shifts into index i. Decrementing i keeps the
                    // loop from skipping it when there are consecutive removals.
                    RemoveAt(i);
                    i--;
                }
            }
        }
    }

    public class script : XmlSerializable
    {
        public script() : base(true)
        { }
    }

    /// <summary>
    /// The support value is kept as a raw string and is not parsed here.
    /// </summary>
    public class freq : XmlSerializable
    {
        public string support { get; set; }
        public freq()
        {
        }
    }

    /// <summary>
    /// Stores whether a script has been set up for TB
    /// </summary>
    public class IsScriptSetTB : XmlSerializable
    {
        /// <summary>
        /// Stored as a string, like the other flag classes here. Parsing is left to the caller.
        /// </summary>
        public string val { get; set; }
        public IsScriptSetTB()
        {
        }
    }

    /// <summary>
    /// Stores whether a script has been set up for BB
    /// </summary>
    public class IsScriptSetBB : XmlSerializable
    {
        public string val { get; set; }
        public IsScriptSetBB()
        {
        }
    }

    /// <summary>
    /// Stores whether a script has been set up for FBD
    /// </summary>
    public class IsScriptSetFBD : XmlSerializable
    {
        public string val { get; set; }
        public IsScriptSetFBD()
        {
        }
    }

    /// <summary>
    /// Stores whether a script has been set up for TM
    /// </summary>
    public class IsScriptSetTM : XmlSerializable
    {
        public string val { get; set; }
        public IsScriptSetTM()
        {
        }
    }

    /// <summary>
    /// Total Bars of data on 5F (no outdated data)
    /// </summary>
    public class TotalBar : XmlSerializable
    {
        /// <summary>
        /// This is kept across Extra.Clear.
        /// </summary>
        public string val { get; set; }
        public TotalBar()
        { }
    }

    /// <summary>
    /// The max. bar index of DJELShortData.
    /// </summary>
    public class Maxbb : XmlSerializable
    {
        /// <summary>
        /// This is kept across Extra.Clear.
        /// </summary>
        public string val { get; set; }
        public Maxbb()
        { }
    }

    /// <summary>
    /// the first bar date of DJELShortData.
    /// </summary>
    public class FirstBarDate : XmlSerializable
    {
        /// <summary>
        /// This is kept across Extra.Clear.
        /// </summary>
        public string val { get; set; }
        public FirstBarDate()
        { }
    }

    /// <summary>
    /// ValueFunction
    /// </summary>
    public class ValueFunction : XmlSerializable
    {
        public string name { get; set; }
        public ValueFunction()
        { }
    }

    /// <summary>
    /// the runnung script version.
    /// </summary>
    public class ScriptRunVer : XmlSerializable
    {
        public string val { get; set; }
        public ScriptRunVer()
        { }
    }

    /// <summary>
    /// VF id
    /// </summary>
    public class VFID : XmlSerializable
    {
        /// <summary>
        /// This is kept across Extra.Clear.
        /// </summary>
        public string val { get; set; }
        public VFID()
        { }
    }

    /// <summary>
    /// PrototypeID id
    /// </summary>
    public class PrototypeID : XmlSerializable
    {
        /// <summary>
        /// This is kept across Extra.Clear.
        /// </summary>
        public string val { get; set; }
        public PrototypeID()
        { }
    }

    /// <summary>
    /// Return Sound setiing.
    /// </summary>
    public class RetSound : XmlSerializable
    {
        public string val { get; set; }
        public RetSound()
        { }
    }

    public class SetAlign : XmlSerializable
    {
        public string val { get; set; }
        public SetAlign()
        { }
    }

    /// <summary>
    /// the Decimal Places of script.
    /// </summary>
    public class ScriptScore : XmlSerializable
    {
        public string val { get; set; }
        public ScriptScore()
        { }
    }

    /// <summary>
    /// the used/set field of script.
    /// </summary>
    public class UsedFieldList : XmlSerializable
    {
        public string val { get; set; }
        public UsedFieldList()
        { }
    }

    /// <summary>
    /// Local Timer mode.
    /// </summary>
    public class TimerMode : XmlSerializable
    {
        public string val { get; set; }
        public TimerMode()
        {
        }
    }

    public class LocalRnak : XmlSerializable
    {
        public string val { get; set; }
        public LocalRnak()
        {
        }
    }
}
