/*
 * Login form hosting a WebView2 browser laid out from the config's "LoginWebView" child node and
 * opened at LoginUrl when that is set before Init. After each navigation it reads oauth_token and
 * oauth_verifier from the current address's query. When both are present and each differs from the
 * last pair seen, it records the query and the pair, then passes them to
 * NavigationCompletedCallback. Resizing stretches the browser to the client area from its offset,
 * and closing fires FormClosedCallback. LoginFinish is only stored for the caller.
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
	public delegate void TalteVelLoginFormNavigationCompletedCallback( string url, string oauth_token, string oauth_verifier );
	public delegate bool TalteVelLoginFormClosedCallback();
	
	public class TalteVelLoginForm : DJUIForm
	{
		private WebView2 m_loginWebView = null;

		private string m_oauth_query = string.Empty;
		public string OAuthQuery
		{
			get{ return m_oauth_query; }
		}

		private string m_oauth_token = string.Empty;
		public string OAuthToken
		{
			get{ return m_oauth_token; }
		}

		private string m_oauth_verifier = string.Empty;
		public string OAuthVerifier
		{
			get{ return m_oauth_verifier; }
		}

		private string m_loginUrl = string.Empty;
		public string LoginUrl
		{
			get{ return m_loginUrl; }
			set{ m_loginUrl = value; }
		}

		private int	m_loginFinish = 0;
		public int LoginFinish
		{
			get{ return m_loginFinish; }
			set{ m_loginFinish = value; }
		}

		public TalteVelLoginFormNavigationCompletedCallback NavigationCompletedCallback { get; set; }
		public TalteVelLoginFormClosedCallback FormClosedCallback { get; set; }

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (this.m_loginWebView != null)
				{
					this.m_loginWebView.NavigationCompleted -= this.loginWebView_NavigationCompleted;

					this.m_loginWebView.Dispose();
				}

				this.Resize -= new System.EventHandler( this.LoginFormResizeCallback );
				this.FormClosed -= new System.Windows.Forms.FormClosedEventHandler( this.LoginFormClosedCallback );
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Width and height default to the outer form size after base sizing, and the position
		/// defaults to (0,0).
		/// </summary>
		public override void InitializeComponent()
		{
			base.InitializeComponent();
			
			this.Resize += new System.EventHandler( this.LoginFormResizeCallback );
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.LoginFormClosedCallback );

			XmlNode node = Config.ConfNode;
			
			XmlNode loginNode = node?.SelectSingleNode( "LoginWebView" );
			int width = FenroDex.GetDataValueInt( loginNode, "width", this.Size.Width.ToString() );
			int height = FenroDex.GetDataValueInt( loginNode, "height", this.Size.Height.ToString() );
			int top = FenroDex.GetDataValueInt( loginNode, "top", "0" );
			int left = FenroDex.GetDataValueInt( loginNode, "left", "0" );
			string name = FenroDex.GetDataValue( loginNode, "name", string.Empty );
			
			this.m_loginWebView = new Microsoft.Web.WebView2.WinForms.WebView2();

			( ( System.ComponentModel.ISupportInitialize )( this.m_loginWebView ) ).BeginInit();
			this.SuspendLayout();

			//Note:initvalue
			this.m_loginWebView.AllowExternalDrop = true;
			this.m_loginWebView.CreationProperties = null;
			this.m_loginWebView.DefaultBackgroundColor = System.Drawing.Color.White;
			this.m_loginWebView.Location = new System.Drawing.Point( left, top );
			this.m_loginWebView.Name = name;
			this.m_loginWebView.Size = new System.Drawing.Size( width, height );
			this.m_loginWebView.TabIndex = 0;
			this.m_loginWebView.ZoomFactor = 1D;
			if( !string.IsNullOrEmpty( this.m_loginUrl ) ) { this.m_loginWebView.Source = new System.Uri( this.m_loginUrl ); }
			
			this.m_loginWebView.NavigationCompleted += new System.EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs>( this.loginWebView_NavigationCompleted );

			this.Controls.Add( this.m_loginWebView );

			( ( System.ComponentModel.ISupportInitialize )( this.m_loginWebView ) ).EndInit();
			this.ResumeLayout( false );
		}
		
		private void LoginFormResizeCallback( object sender, System.EventArgs e )
		{
			// A browser at (0,0) fills the whole client area; any offset is subtracted from both
			// dimensions.
			this.m_loginWebView.Size = this.ClientSize - new Size( this.m_loginWebView.Location );
		}

		private void LoginFormClosedCallback( object sender, System.Windows.Forms.FormClosedEventArgs e )
		{
			if( this.FormClosedCallback != null ) { this.FormClosedCallback(); }
		}
		
		private void loginWebView_NavigationCompleted( object sender, CoreWebView2NavigationCompletedEventArgs args )
        {
            string query = FenroDex.GetDataValue( this.m_loginWebView.Source.Query, string.Empty );
            
            try
            {
                NameValueCollection collection = HttpUtility.ParseQueryString( query );
                Hashtable hashtable = FenroDex.CreateHashTableFormNameValueCollection( collection );
                string oauth_token = FenroDex.GetDataValue( hashtable, "oauth_token", string.Empty );
                string oauth_verifier = FenroDex.GetDataValue( hashtable, "oauth_verifier", string.Empty );
				if( this.NavigationCompletedCallback != null )
				{
					// Both values must change: after token=a, verifier=b has fired, a later
					// token=a, verifier=c is skipped because the token matches. A new token=d,
					// verifier=e fires.
					if( !string.IsNullOrEmpty( oauth_token ) && !string.IsNullOrEmpty( oauth_verifier ) && oauth_token != this.m_oauth_token && oauth_verifier != this.m_oauth_verifier )
					{
						// Stored only when the callback exists and fires, so without a callback
						// OAuthToken and OAuthVerifier stay empty.
						this.m_oauth_query = query;
						this.m_oauth_token = oauth_token;
						this.m_oauth_verifier = oauth_verifier;
						
						this.NavigationCompletedCallback( query, oauth_token, oauth_verifier );
					}
				}
			}
			catch( Exception ex )
			{
				// Failures while parsing or in the callback are logged and end the handler without
				// throwing.
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
				stringBuilder.Append( "TalteVelLoginForm::loginWebView_NavigationCompleted() Error" );
				FenroDex.LogException( stringBuilder, ex );
			}
		}
	}
}
