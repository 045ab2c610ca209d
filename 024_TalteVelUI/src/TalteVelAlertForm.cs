/*
 * Form hosting a WebView2 browser placed and sized from the config's "WebView" child node. It
 * defaults to the form's current size at the origin and opens Url only if Url was set before Init.
 * When a navigation completes, it parses the current address's query string. If the query holds a
 * non-empty "state", it stores the query and passes it with that state to
 * NavigationCompletedCallback. Resizing stretches the browser to the client area, keeping its
 * offset, and closing fires FormClosedCallback.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using ZentaVio;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace TalteVelUI
{
	public delegate void TalteVelAlertFormNavigationCompletedCallback( string url, string state );
	public delegate bool TalteVelAlertFormClosedCallback();
	
	public class TalteVelAlertForm : DJUIForm
	{
		private WebView2 m_webView = null;

		private string m_query = string.Empty;
		public string Query
		{
			get{ return m_query; }
		}

		private string m_url = string.Empty;
		public string Url
		{
			get{ return m_url; }
			set{ m_url = value; }
		}

		private int	m_finish = 0;
		public int Finish
		{
			get{ return m_finish; }
			set{ m_finish = value; }
		}

		public TalteVelAlertFormNavigationCompletedCallback NavigationCompletedCallback { get; set; }
		public TalteVelAlertFormClosedCallback FormClosedCallback { get; set; }

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (this.m_webView != null)
				{
					this.m_webView.NavigationCompleted -= this.AlertWebView_NavigationCompleted;

					this.m_webView.Dispose();
				}

				this.Resize -= new System.EventHandler( this.AlertFormResizeCallback );
				this.FormClosed -= new System.Windows.Forms.FormClosedEventHandler( this.AlertFormClosedCallback );
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// The width and height defaults read this.Size after the base has set ClientSize, so they
		/// are the outer form size, border included.
		/// </summary>
		public override void InitializeComponent()
		{
			base.InitializeComponent();
			
			this.Resize += new System.EventHandler( this.AlertFormResizeCallback );
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.AlertFormClosedCallback );

			XmlNode node = Config.ConfNode;
			
			XmlNode webViewNode = node?.SelectSingleNode( "WebView" );
			int width = FenroDex.GetDataValueInt( webViewNode, "width", this.Size.Width.ToString() );
			int height = FenroDex.GetDataValueInt( webViewNode, "height", this.Size.Height.ToString() );
			int top = FenroDex.GetDataValueInt( webViewNode, "top", "0" );
			int left = FenroDex.GetDataValueInt( webViewNode, "left", "0" );
			string name = FenroDex.GetDataValue( webViewNode, "name", string.Empty );
			
			this.m_webView = new Microsoft.Web.WebView2.WinForms.WebView2();

			( ( System.ComponentModel.ISupportInitialize )( this.m_webView ) ).BeginInit();
			this.SuspendLayout();

			//Note:initvalue
			this.m_webView.AllowExternalDrop = true;
			this.m_webView.CreationProperties = null;
			this.m_webView.DefaultBackgroundColor = System.Drawing.Color.White;
			this.m_webView.Location = new System.Drawing.Point( left, top );
			this.m_webView.Name = name;
			this.m_webView.Size = new System.Drawing.Size( width, height );
			this.m_webView.TabIndex = 0;
			this.m_webView.ZoomFactor = 1D;
			if( !string.IsNullOrEmpty( this.m_url ) ) { this.m_webView.Source = new System.Uri( this.m_url ); }

			this.m_webView.NavigationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs>( this.AlertWebView_NavigationCompleted );

			this.Controls.Add( this.m_webView );

			( ( System.ComponentModel.ISupportInitialize )( this.m_webView ) ).EndInit();
			this.ResumeLayout( false );
		}
		
		private void AlertFormResizeCallback( object sender, System.EventArgs e )
		{
			// Subtracts the location as a size, so a browser at (10,20) in an 800x600 client
			// becomes 790x580, reaching the right and bottom edges.
			this.m_webView.Size = this.ClientSize - new Size( this.m_webView.Location );
		}

		private void AlertFormClosedCallback( object sender, System.Windows.Forms.FormClosedEventArgs e )
		{
			if( this.FormClosedCallback != null ) { this.FormClosedCallback(); }
		}
		
		private void AlertWebView_NavigationCompleted( object sender, CoreWebView2NavigationCompletedEventArgs args )
        {
            string query = FenroDex.GetDataValue( this.m_webView.Source.Query, string.Empty );
            
            try
            {
                NameValueCollection collection = HttpUtility.ParseQueryString( query );
                Hashtable hashtable = FenroDex.CreateHashTableFormNameValueCollection( collection );
                string state = FenroDex.GetDataValue( hashtable, "state", string.Empty );
				if( this.NavigationCompletedCallback != null )
				{
					// Every completed navigation whose address carries a state fires the callback,
					// repeats included.
					if( !string.IsNullOrEmpty( state ) )
					{
						this.m_query = query;
						
						this.NavigationCompletedCallback( query, state );
					}
				}
			}
			catch( Exception ex )
			{
				// Parse and callback errors are logged here and go no further than this handler.
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
				stringBuilder.Append( "TalteVelLoginForm::AlertWebView_NavigationCompleted() Error" );
				FenroDex.LogException( stringBuilder, ex );
			}
		}
	}
}
