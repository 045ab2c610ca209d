/*
 * Models the plot section of a script's properties: a Plots container holds Plot entries keyed by
 * number plus an Axises node listing Axis entries, and GetAxises returns the first such node.
 * Plots.Set inserts or replaces a plot by number, Clear removes everything except Axises, and Sort
 * rebuilds the list on top of that Clear. A Plot can be built from a PlotStyle, whose constructor
 * supplies plain defaults, and CopyStyle carries drawing settings from one plot to another.
 */
using static BrideVo.Xml.XmlHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;


namespace BrideVo.Script.Property.Plot
{
	public class Plots : XmlSerializable
	{
		public string seed { get; set; }
		public string version { get; set; }

		public Plots()
		{
			seed = Guid.NewGuid().ToString();
			version = "1";
		}

		public Plots(Plots rhs)
			: base(rhs)
		{
			seed = rhs.seed;
			version = rhs.version;
		}

		public List<Plot> GetPlotCollection()
		{
			return GetChilds<Plot>();
		}

		public Axises GetAxises()
		{
			return GetChilds<Axises>().FirstOrDefault<Axises>();
		}

		/// <summary>
		/// Removes every child whose exact runtime type is not Axises; after RemoveAt the index
		/// steps back so the element that shifted into slot i is checked too.
		/// </summary>
		public override void Clear()
		{
			for (int i = 0; i < Count; ++i)
			{
				if (this[i].GetType() != typeof(Axises))
				{
					this.RemoveAt(i);
					--i;
				}
			}
		}

		/// <summary>
		/// Ignores null and non-Plot nodes. The first plot with the same number is replaced unless
		/// it has ForceSet and the new one does not; such a plot is kept and the search goes on,
		/// and if nothing was replaced the node is appended at the end.
		/// </summary>
		public override void Set(XmlSerializable node)
		{
			if (node == null || !(node is Plot))
				return;

			var new_plot = node as Plot;
			for (int i = 0; i < Count; ++i)
			{
				if (this[i] is Plot)
				{
					var old_plot = this[i] as Plot;
					if (old_plot.number == new_plot.number)
					{
						if (!old_plot.ForceSet || new_plot.ForceSet)
						{
							this[i] = new_plot;
							return;
						}
					}
				}
			}
			this.Add(node);
		}

		public override void Sort()
		{
			// Plots are collected in number order (stable for equal numbers) before Clear, which
			// keeps Axises, so afterwards Axises comes first and the sorted plots follow; other
			// non-Plot children are dropped.
			var sortColl = (from item in this.OfType<Plot>() orderby item.number select item).ToList();
			Clear();
			AddRange(sortColl);
		}
	}

	public class Plot : XmlSerializable
	{
		/// <summary>
		/// Not serialized; CopyStyle hands the source's dictionary over by reference.
		/// </summary>
		[XmlIgnore]
		public Dictionary<string, string> ExtraAttributes { get; set; } = new Dictionary<string, string>();
		public string name { get; set; }
		public int number { get; set; }
		public int type { get; set; }
		public PlotType plotType { get; set; }
		public int color { get; set; }
		public int color2 { get; set; }
		public int style { get; set; }
		public int weight { get; set; }
		public int axis { get; set; }
		public int DecimalFormat { get; set; }
		public int NumFormat { get; set; }
		public int checkbox { get; set; }
		/// <summary>
		/// Not serialized; while true, CopyStyle leaves axis unchanged.
		/// </summary>
		[XmlIgnore]
		public bool IsSetAxis { get; set; }
		public bool SetDecimalFormat { get; set; }
		public bool SetNumFormat { get; set; }
		public string colors { get; set; }
		public bool offset { get; set; }
		public string BorderColor { get; set; }
		public string Fills { get; set; }
		public bool ForceSet { get; set; }

		public Plot()
		{
			IsSetAxis = false;
		}

		/// <summary>
		/// Built from a PlotStyle with ForceSet true, so Plots.Set will not let a plot without
		/// ForceSet replace it; the style's enums are stored as ints.
		/// </summary>
		public Plot(string PlotName, int PlotNum, PlotStyle plotStyle)
		{
			IsSetAxis = false;
			name = PlotName;
			number = PlotNum;
			plotType = plotStyle.plotType;
			type = (int)plotStyle.type;
			style = (int)plotStyle.lineStyle;
			weight = plotStyle.lineWidth;
			color = plotStyle.color;
			color2 = plotStyle.color2;
			axis = plotStyle.axis;
			DecimalFormat = (int)plotStyle.valueFormat;
			NumFormat = plotStyle.valueDP;
			checkbox = plotStyle.checkBox;
			colors = plotStyle.colors;
			BorderColor = plotStyle.borderColor;
			Fills = plotStyle.fills;
			ForceSet = true;
		}

		public Plot(Plot rhs)
			: base(rhs)
		{
			name = rhs.name;
			number = rhs.number;
			plotType = rhs.plotType;
			type = rhs.type;
			color = rhs.color;
			color2 = rhs.color2;
			style = rhs.style;
			weight = rhs.weight;
			axis = rhs.axis;
			DecimalFormat = rhs.DecimalFormat;
			NumFormat = rhs.NumFormat;
			checkbox = rhs.checkbox;
			IsSetAxis = rhs.IsSetAxis;
			SetDecimalFormat = rhs.SetDecimalFormat;
			SetNumFormat = rhs.SetNumFormat;
			colors = rhs.colors;
			offset = rhs.offset;
			BorderColor = rhs.BorderColor;
			Fills = rhs.Fills;
		}

		public Plot(string plot_name, int plot_number,
		  int plot_color, int plot_color2,
		  PlotType plot_plotType = PlotType.none,
		  int plot_type = 0, int plot_weight = 0,
		  int plot_style = 0, int plot_axis = 0,
		  int plot_DecimalFormat = 0, int plot_NumFormat = 0, int plot_checkbox = -1, string plot_colors = "-1,-1", bool plot_offset = false, string plot_borderColor = "0,0", string plot_fills = "1,1")
		{
			name = plot_name;
			number = plot_number;
			plotType = plot_plotType;
			type = plot_type;
			color = plot_color;
			color2 = plot_color2;
			style = plot_style;
			weight = plot_weight;
			axis = plot_axis;
			DecimalFormat = plot_DecimalFormat;
			NumFormat = plot_NumFormat;
			checkbox = plot_checkbox;

			// The Set flags record that a non-zero format was passed, e.g. plot_DecimalFormat 2
			// sets SetDecimalFormat, while the default 0 leaves it false.
			if (DecimalFormat != 0)
				SetDecimalFormat = true;
			if (NumFormat != 0)
				SetNumFormat = true;
			colors = plot_colors;
			offset = plot_offset;
			BorderColor = plot_borderColor;
			Fills = plot_fills;
		}

		/// <summary>
		/// Copies drawing style, formats and ExtraAttributes but not name, number or plotType.
		/// </summary>
		public void CopyStyle(Plot plot)
		{
			type = plot.type;
			color = plot.color;
			color2 = plot.color2;
			style = plot.style;
			weight = plot.weight;
			BorderColor = plot.BorderColor;
			Fills = plot.Fills;
			if (!IsSetAxis)
			{
				this.axis = plot.axis;
			}
			this.DecimalFormat = plot.DecimalFormat;
			this.NumFormat = plot.NumFormat;
			this.ExtraAttributes = plot.ExtraAttributes;
			// colors is merged by the count of comma items: this "1,2,3" with source "7,8" gives
			// "7,8,3"; this "1,2" with source "7,8,9" gives "7,8"; equal counts copy the source as
			// is; a null source leaves colors unchanged. this.colors must be non-null for Split.
			var currentCount = colors.Split(',').Count();
			var sourceCount = plot.colors == null ? 0 : plot.colors.Split(',').Count();
			if (sourceCount == currentCount)
			{
				this.colors = plot.colors;
			}
			else if (currentCount > sourceCount && sourceCount != 0)
			{
				var tempCurrent = this.colors.Split(',');
				this.colors = string.Format(@"{0},{1}", plot.colors, string.Join(@",", tempCurrent.Skip(sourceCount).Take(currentCount - sourceCount).ToArray()));
			}
			else if (currentCount < sourceCount)
			{
				var tempPlot = plot.colors.Split(',');
				this.colors = string.Join(@",", tempPlot.Take(currentCount).ToArray());
			}
		}
	}

	public class Axises : XmlSerializable
	{
		public List<Axis> GetAxisCollection()
		{
			return GetChilds<Axis>();
		}
	}

	public class Axis : XmlSerializable
	{
		public ushort value { get; set; }
		public ushort align { get; set; }
		public double min { get; set; }
		public double max { get; set; }
		/// <summary>
		/// Both flags start at 1 for every new Axis, including ones made by the value/align
		/// constructor.
		/// </summary>
		public int SetMin { get; set; } = 1;
		public int SetMax { get; set; } = 1;
		public double mpvalue { get; set; }

		public Axis()
		{
		}
		public Axis(Axis rhs)
			: base(rhs)
		{
			value = rhs.value;
			align = rhs.align;
			min = rhs.min;
			max = rhs.max;
			SetMin = rhs.SetMin;
			SetMax = rhs.SetMax;
			mpvalue = rhs.mpvalue;
		}

		public Axis(ushort in_value, ushort in_align, double in_min = 0, double in_max = 0)
		{
			value = in_value;
			align = in_align;
			min = in_min;
			max = in_max;
		}
	}


	public class PlotStyle
	{
		public DrawingStyle type;
		public PlotType plotType;
		public LineStyle lineStyle;
		public int lineWidth;
		public BarStyle barStyle;
		public int color;
		public int color2;
		public int checkBox;
		public int axis;
		public String label;
		public ValueFormat valueFormat;
		public int valueDP;
		public String colors;
		public string borderColor;
		public string fills;

		/// <summary>
		/// Defaults for a style that is not filled in; a Plot built from them gets colors "-1,-1"
		/// and fills "1,1".
		/// </summary>
		public PlotStyle()
		{
			plotType = PlotType.plot;
			type = DrawingStyle.none;
			lineStyle = LineStyle.solid;
			lineWidth = 0;
			barStyle = BarStyle.solid;
			color = 0;
			color2 = 0;
			checkBox = -1;
			axis = 0;
			label = String.Empty;
			valueFormat = ValueFormat.none;
			valueDP = 0;
			colors = "-1,-1";
			borderColor = "-1,-1";
			fills = "1,1";
		}
	}

}
