/*
 * Base form that sizes and titles itself from an XML config node, scaling the configured width and
 * height by the screen's DPI ratio when it is above 1. A closed flag set on FormClosed lets
 * DJUIFormClosed skip a second Close. Subclasses override InitializeComponent, call the base
 * first, then add their controls; Init runs it.
 */
using System.Drawing;
using System.Windows.Forms;
using ZentaVio;
using System.Xml;

namespace TalteVelUI
{
	public class DJUIForm : Form
	{
		private DJXmlConfig m_config = new DJXmlConfig();
		public DJXmlConfig Config
		{
			get{ return m_config; }
		}

		//closeInvoke delegate
		public delegate void DJUIFormClosedInvoke();

		private int m_isClose = 0;
		public int IsClose
		{
			get{ return m_isClose; }
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing ) { this.FormClosed -= new System.Windows.Forms.FormClosedEventHandler( this.FormClosedCallback ); }

			base.Dispose( disposing );
		}

		public virtual void Init()
		{
			this.InitializeComponent();
		}
		
		public virtual void InitializeComponent()
		{
			XmlNode node = m_config.ConfNode;
			
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.FormClosedCallback );

			int width = FenroDex.GetDataValueInt( node, "width", "800" );
			int height = FenroDex.GetDataValueInt( node, "height", "600" );
			double resize = MeasureDPI();
			if( resize > 1 )
			{
				width = ( int )( ( float )width * resize );
				height = ( int )( ( float )height * resize );
			}
			
			float autoScaleDimensionsWidth = FenroDex.GetDataValueSingle( node, "autoScaleDimensionsWidth", "8" );
			float autoScaleDimensionsHeight = FenroDex.GetDataValueSingle( node, "autoScaleDimensionsHeight", "15" );
			this.AutoScaleDimensions = new System.Drawing.SizeF( autoScaleDimensionsWidth, autoScaleDimensionsHeight );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( width, height );
			this.Name = FenroDex.GetDataValue( node, "name", string.Empty );
			this.Text = FenroDex.GetDataValue( node, "text", string.Empty );
		}
		
		private void FormClosedCallback ( object sender, System.Windows.Forms.FormClosedEventArgs e )
		{
			this.m_isClose = 1;
		}
		
		public void DJUIFormClosed()
		{
			// FormClosedCallback sets the flag to 1, so a form that is already closed is left
			// alone.
			if( this.m_isClose == 0 ) { this.Close(); }
		}

		public double MeasureDPI()
		{
		    // Returns DpiX divided by 96, so 144 DPI gives 1.5 and an 800x600 config becomes
		    // 1200x900.
		    double dpiResize = 0;
		    Graphics graphic = this.CreateGraphics();
		    float baseDpi = 96f;
		    float dpi = 96f;
		    try
		    {
		        dpi = graphic.DpiX;
		    }
		    finally
		    {
		        dpiResize = dpi / baseDpi;
		        graphic.Dispose();
		    }
		    
			return dpiResize;
		}
	}
}
