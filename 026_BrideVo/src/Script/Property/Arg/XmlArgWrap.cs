/*
 * Defines the XML-serializable argument types of a script: Arg holds a script's parameter children
 * together with a random seed and a version, ParamList is an empty node type, and BSParam,
 * serialized as Param, carries one parameter's UI type, value type, value bounds and dependency
 * fields.
 */
using System;
using static BrideVo.Xml.XmlHelper;
using BrideVo.Common;
using BrideVo.Attributes;

namespace BrideVo.Script.Property.Arg
{
	public class Arg : XmlSerializable
	{
		public string seed { get; set; }
		public string version { get; set; }

		/// <summary>
		/// A new Arg gets a fresh GUID string as seed and version "1", while the copy constructor
		/// keeps the source's seed.
		/// </summary>
		public Arg()
		{
			seed = Guid.NewGuid().ToString();
			version = "1";
		}

		public Arg(Arg rhs)
			: base(rhs)
		{
			seed = rhs.seed;
			version = rhs.version;
		}

		/// <summary>
		/// True only if the base comparison passes, both have the same child count, and each child
		/// at the same index is a Param on both sides with equal name, varname and type; order
		/// matters, so the same params in another order compare unequal.
		/// </summary>
		public bool Equals(Arg otherArg)
		{
			if (!base.Equals(otherArg))
				return false;

			if (this.Count == otherArg.Count)
			{
				for (int i = 0; i < this.Count; ++i)
				{
					if (!(this[i] as Param != null) || !(otherArg[i] as Param != null))
						return false;
					var thisParam = this[i] as Param;
					var otherPram = otherArg[i] as Param;
					if (thisParam.name != otherPram.name || thisParam.varname != otherPram.varname || thisParam.type != otherPram.type)
						return false;
				}
				return true;
			}
			return false;
		}
	}
	public class ParamList : XmlSerializable
	{
		public ParamList()
		{
		}
	}
}

namespace BrideVo.Script.Property.Arg
{
	[XmlName("Param")]
	public class BSParam : XmlSerializable
	{
		public string name { get; set; }
		public UIType UItype { get; set; }
		public ELType type { get; set; }
		public string value { get; set; }
		public string min { get; set; }
		public string max { get; set; }
		public string ComboSel { get; set; }
		public string DependParamName { get; set; }
		public string DependParamPair { get; set; }

		public BSParam()
		{
		}

		public BSParam(BSParam rhs)
		{
			name = rhs.name;
			UItype = rhs.UItype;
			type = rhs.type;
			value = rhs.value;
			min = rhs.min;
			max = rhs.max;
			DependParamName = rhs.DependParamName;
			DependParamPair = rhs.DependParamPair;
		}

		public BSParam(string s_name, UIType ui_type, ELType el_type,
						 string s_value, string s_min, string s_max, string s_combosel, string s_dependParamName, string s_dependParamPair)
		{
			name = s_name;
			UItype = ui_type;
			type = el_type;
			value = s_value;
			min = s_min;
			max = s_max;
			ComboSel = s_combosel;
			DependParamName = s_dependParamName;
			DependParamPair = s_dependParamPair;
		}
	}
}
