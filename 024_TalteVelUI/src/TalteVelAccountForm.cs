/*
 * Account form that adds an id box beside a direct-login button and an oAuth button after the base
 * sizing. The password label and box are created but hidden. Button clicks and form closing are
 * forwarded to delegates the caller assigns, and each is skipped when it is unset. Finish is only
 * stored for the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZentaVio;
using System.Xml;

namespace TalteVelUI
{
	public delegate void TalteVelAccountFormLoginSubmitCallback( string uid, string mina );
	public delegate void TalteVelAccountFormOAuthSubmitCallback();
	public delegate bool TalteVelAccountFormClosedCallback();
	public class TalteVelAccountForm : DJUIForm
	{
		private int m_finish = 0;

		public int Finish
		{
			get{ return m_finish; }
			set{ m_finish = value; }
		}

		public TalteVelAccountFormClosedCallback FormClosedCallback { get; set; }

		public TalteVelAccountFormLoginSubmitCallback LoginSubmitCallback { get; set; }
		public TalteVelAccountFormOAuthSubmitCallback OAuthSubmitCallback { get; set; }

		private Label					m_uidLab;
		private Label					m_mimaLab;
		private TextBox					m_uidTxt;
		private TextBox					m_mimaTxt;
		private Button					m_loginBtn;
		private Button					m_oAuthBtn;

		protected override void Dispose( bool disposing )
		{
			if( disposing ) { this.FormClosed -= new System.Windows.Forms.FormClosedEventHandler( this.AccountFormClosedCallback ); }
			base.Dispose( disposing );
		}

		/// <summary>
		/// FormClosed is attached after the base setup, and Dispose detaches it again.
		/// </summary>
		public override void InitializeComponent()
		{
			base.InitializeComponent();

			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.AccountFormClosedCallback );

			XmlNode node = Config.ConfNode;
			
			this.m_uidLab = new System.Windows.Forms.Label();
			this.m_mimaLab = new System.Windows.Forms.Label();
			this.m_uidTxt = new System.Windows.Forms.TextBox();
			this.m_mimaTxt = new System.Windows.Forms.TextBox();
			this.m_loginBtn = new System.Windows.Forms.Button();
			this.m_oAuthBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();

			this.m_uidLab.AutoSize = true;
			this.m_uidLab.Font = new System.Drawing.Font( "新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 136 ) ) );
			this.m_uidLab.Location = new System.Drawing.Point( 48, 32 );
			this.m_uidLab.Name = "uidLab";
			this.m_uidLab.Size = new System.Drawing.Size( 54, 20 );
			this.m_uidLab.TabIndex = 0;
			this.m_uidLab.Text = "帳號:";
			this.Controls.Add( this.m_uidLab );

			this.m_mimaLab.AutoSize = true;
			this.m_mimaLab.Font = new System.Drawing.Font( "新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 136 ) ) );
			this.m_mimaLab.Location = new System.Drawing.Point( 48, 76 );
			this.m_mimaLab.Name = "mimaLab";
			this.m_mimaLab.Size = new System.Drawing.Size( 54, 20 );
			this.m_mimaLab.TabIndex = 1;
			this.m_mimaLab.Text = "密碼:";
			this.m_mimaLab.Visible = false;
			this.Controls.Add( this.m_mimaLab );

			this.m_uidTxt.Location = new System.Drawing.Point( 108, 32 );
			this.m_uidTxt.Name = "uidTxt";
			this.m_uidTxt.Size = new System.Drawing.Size( 157, 25 );
			this.m_uidTxt.Visible = true;
			this.m_uidTxt.TabIndex = 2;
			this.Controls.Add( this.m_uidTxt );
			
			this.m_mimaTxt.Location = new System.Drawing.Point( 108, 71 );
			this.m_mimaTxt.Name = "mimaTxt";
			this.m_mimaTxt.Size = new System.Drawing.Size( 157, 25 );
			this.m_mimaTxt.Visible = false;
			this.m_mimaTxt.TabIndex = 3;
			this.Controls.Add( this.m_mimaTxt );
			
			this.m_loginBtn.Location = new System.Drawing.Point( 287, 32 );
			this.m_loginBtn.Name = "button1";
			this.m_loginBtn.Size = new System.Drawing.Size( 78, 25 );
			this.m_loginBtn.TabIndex = 4;
			this.m_loginBtn.Text = "直接登入";
			this.m_loginBtn.UseVisualStyleBackColor = true;
			this.m_loginBtn.Click += new EventHandler( LoginBtn_Click );
			this.Controls.Add( this.m_loginBtn );

			this.m_oAuthBtn.Location = new System.Drawing.Point( 287, 71 );
			this.m_oAuthBtn.Name = "button2";
			this.m_oAuthBtn.Size = new System.Drawing.Size( 78, 25 );
			this.m_oAuthBtn.TabIndex = 5;
			this.m_oAuthBtn.Text = "oAuth登入";
			this.m_oAuthBtn.UseVisualStyleBackColor = true;
			this.m_oAuthBtn.Click += new EventHandler( OAuthBtn_Click );
			this.Controls.Add( this.m_oAuthBtn );

			this.ResumeLayout( false );
		}

		private void LoginBtn_Click( object sender, EventArgs e )
		{
			// The password box is hidden, so its text stays empty unless code sets it.
			if( this.LoginSubmitCallback != null ) { this.LoginSubmitCallback( this.m_uidTxt.Text, this.m_mimaTxt.Text ); }
		}

		private void AccountFormClosedCallback( object sender, System.Windows.Forms.FormClosedEventArgs e )
		{
			if( this.FormClosedCallback != null ) { this.FormClosedCallback(); }
		}
		
		private void OAuthBtn_Click( object sender, System.EventArgs e )
		{
			if( this.OAuthSubmitCallback != null ) { this.OAuthSubmitCallback(); }
		}
	}
}
