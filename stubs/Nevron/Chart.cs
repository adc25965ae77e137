// Stand-in for Nevron Open Vision charts: a chart view keeps its charts, series and data points; nothing is drawn.
using Nevron.Nov.DataStructures;

namespace Nevron.Nov.Chart
{
	public class NChartModule : NModule
	{
		public static readonly NChartModule Instance = new NChartModule();
	}
	/// <summary>
	/// This stub draws nothing, unlike Nevron's NChartView, which renders its charts.
	/// </summary>
	public class NChartView : UI.NWidget
	{
		public NChartSurface Surface { get; } = new NChartSurface();
	}
	public class NChartSurface
	{
		public NList<NChart> Charts { get; } = new NList<NChart>();
		public NList<string> Titles { get; } = new NList<string>();
	}
	public abstract class NChart
	{
		public NList<NSeries> Series { get; } = new NList<NSeries>();
	}
	public class NCartesianChart : NChart { }
	public abstract class NSeries
	{
		public string Name { get; set; }
		public NList<NDataPoint> DataPoints { get; } = new NList<NDataPoint>();
	}
	public class NBarSeries : NSeries { }
	public class NDataPoint
	{
		public NDataPoint(double value, string label = null) { Value = value; Label = label; }
		public double Value { get; set; }
		public string Label { get; set; }
	}
	public class NBarDataPoint : NDataPoint
	{
		public NBarDataPoint(double value, string label = null) : base(value, label) { }
	}
}
