namespace XQEngineExcelAddIn.Form
{
    partial class QuoteWizardForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.Step1Panel = new System.Windows.Forms.Panel();
            this.Step1_QueryStockListGroupBox = new System.Windows.Forms.GroupBox();
            this.Step1_QueryStockListView = new System.Windows.Forms.ListView();
            this.Step1_SearchSymbolBtn = new System.Windows.Forms.Button();
            this.Step1_AddOneSymbolBtn = new System.Windows.Forms.Button();
            this.Step1_QueryStockNOTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.Step1_AddAllSymbolBtn = new System.Windows.Forms.Button();
            this.Step1_QuerySubGroupComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.Step1_QueryMainGroupComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.Step1_SelectionStockListGroupBox = new System.Windows.Forms.GroupBox();
            this.Step1_SelectionStockListView = new System.Windows.Forms.ListView();
            this.Step1_DelBtn = new System.Windows.Forms.Button();
            this.Step1_MoveDownBtn = new System.Windows.Forms.Button();
            this.Step1_MoveUpBtn = new System.Windows.Forms.Button();
            this.Step1_OrderbyIDBtn = new System.Windows.Forms.Button();
            this.Step2Panel = new System.Windows.Forms.Panel();
            this.Step2_AddFieldBtn = new System.Windows.Forms.Button();
            this.Step2_SelectRealTimeServerTypeGroupBox = new System.Windows.Forms.GroupBox();
            this.SelectRTType2RadioBox = new System.Windows.Forms.RadioButton();
            this.SelectRTType1RadioBox = new System.Windows.Forms.RadioButton();
            this.Step2_CellSaveFormulaType2RadioBtn = new System.Windows.Forms.RadioButton();
            this.Step2_CellSaveFormulaType1RadioBtn = new System.Windows.Forms.RadioButton();
            this.Step2_QueryFieldGroupBox = new System.Windows.Forms.GroupBox();
            this.Step2_QueryFieldListView = new System.Windows.Forms.ListView();
            this.Step2_QuoteFieldCategoryComboBox = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.Step2_SelectionFieldGroupBox = new System.Windows.Forms.GroupBox();
            this.Step2_DelBtn = new System.Windows.Forms.Button();
            this.Step2_MoveDownBtn = new System.Windows.Forms.Button();
            this.Step2_MoveUpBtn = new System.Windows.Forms.Button();
            this.Step2_SelectionFieldListView = new System.Windows.Forms.ListView();
            this.PrevStepBtn = new System.Windows.Forms.Button();
            this.FinishBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.StepTabControl = new System.Windows.Forms.TabControl();
            this.Step1TabPage = new System.Windows.Forms.TabPage();
            this.Step2TabPage = new System.Windows.Forms.TabPage();
            this.Step1Panel.SuspendLayout();
            this.Step1_QueryStockListGroupBox.SuspendLayout();
            this.Step1_SelectionStockListGroupBox.SuspendLayout();
            this.Step2Panel.SuspendLayout();
            this.Step2_SelectRealTimeServerTypeGroupBox.SuspendLayout();
            this.Step2_QueryFieldGroupBox.SuspendLayout();
            this.Step2_SelectionFieldGroupBox.SuspendLayout();
            this.StepTabControl.SuspendLayout();
            this.Step1TabPage.SuspendLayout();
            this.Step2TabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // Step1Panel
            // 
            this.Step1Panel.Controls.Add(this.Step1_QueryStockListGroupBox);
            this.Step1Panel.Controls.Add(this.Step1_SelectionStockListGroupBox);
            this.Step1Panel.Location = new System.Drawing.Point(3, 3);
            this.Step1Panel.Name = "Step1Panel";
            this.Step1Panel.Size = new System.Drawing.Size(709, 400);
            this.Step1Panel.TabIndex = 0;
            // 
            // Step1_QueryStockListGroupBox
            // 
            this.Step1_QueryStockListGroupBox.Controls.Add(this.Step1_QueryStockListView);
            this.Step1_QueryStockListGroupBox.Controls.Add(this.Step1_SearchSymbolBtn);
            this.Step1_QueryStockListGroupBox.Controls.Add(this.Step1_AddOneSymbolBtn);
            this.Step1_QueryStockListGroupBox.Controls.Add(this.Step1_QueryStockNOTextBox);
            this.Step1_QueryStockListGroupBox.Controls.Add(this.label3);
            this.Step1_QueryStockListGroupBox.Controls.Add(this.Step1_AddAllSymbolBtn);
            this.Step1_QueryStockListGroupBox.Controls.Add(this.Step1_QuerySubGroupComboBox);
            this.Step1_QueryStockListGroupBox.Controls.Add(this.label2);
            this.Step1_QueryStockListGroupBox.Controls.Add(this.Step1_QueryMainGroupComboBox);
            this.Step1_QueryStockListGroupBox.Controls.Add(this.label1);
            this.Step1_QueryStockListGroupBox.Location = new System.Drawing.Point(272, 10);
            this.Step1_QueryStockListGroupBox.Name = "Step1_QueryStockListGroupBox";
            this.Step1_QueryStockListGroupBox.Size = new System.Drawing.Size(431, 382);
            this.Step1_QueryStockListGroupBox.TabIndex = 1;
            this.Step1_QueryStockListGroupBox.TabStop = false;
            this.Step1_QueryStockListGroupBox.Text = "查詢商品";
            // 
            // Step1_QueryStockListView
            // 
            this.Step1_QueryStockListView.GridLines = true;
            this.Step1_QueryStockListView.Location = new System.Drawing.Point(17, 133);
            this.Step1_QueryStockListView.Name = "Step1_QueryStockListView";
            this.Step1_QueryStockListView.Size = new System.Drawing.Size(408, 243);
            this.Step1_QueryStockListView.TabIndex = 10;
            this.Step1_QueryStockListView.UseCompatibleStateImageBehavior = false;
            this.Step1_QueryStockListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Step1_QueryStockListView_MouseDoubleClick);
            // 
            // Step1_SearchSymbolBtn
            // 
            this.Step1_SearchSymbolBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_Find;
            this.Step1_SearchSymbolBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Step1_SearchSymbolBtn.Location = new System.Drawing.Point(307, 99);
            this.Step1_SearchSymbolBtn.Name = "Step1_SearchSymbolBtn";
            this.Step1_SearchSymbolBtn.Size = new System.Drawing.Size(61, 23);
            this.Step1_SearchSymbolBtn.TabIndex = 9;
            this.Step1_SearchSymbolBtn.Text = "查詢";
            this.Step1_SearchSymbolBtn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Step1_SearchSymbolBtn.UseVisualStyleBackColor = true;
            this.Step1_SearchSymbolBtn.Click += new System.EventHandler(this.Step1_SearchSymbolBtn_Click);
            // 
            // Step1_AddOneSymbolBtn
            // 
            this.Step1_AddOneSymbolBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_ArrowLeft;
            this.Step1_AddOneSymbolBtn.Location = new System.Drawing.Point(273, 99);
            this.Step1_AddOneSymbolBtn.Name = "Step1_AddOneSymbolBtn";
            this.Step1_AddOneSymbolBtn.Size = new System.Drawing.Size(28, 23);
            this.Step1_AddOneSymbolBtn.TabIndex = 8;
            this.Step1_AddOneSymbolBtn.UseVisualStyleBackColor = true;
            this.Step1_AddOneSymbolBtn.Click += new System.EventHandler(this.Step1_AddOneSymbolBtn_Click);
            // 
            // Step1_QueryStockNOTextBox
            // 
            this.Step1_QueryStockNOTextBox.Location = new System.Drawing.Point(97, 100);
            this.Step1_QueryStockNOTextBox.Name = "Step1_QueryStockNOTextBox";
            this.Step1_QueryStockNOTextBox.Size = new System.Drawing.Size(170, 22);
            this.Step1_QueryStockNOTextBox.TabIndex = 7;
            this.Step1_QueryStockNOTextBox.TextChanged += new System.EventHandler(this.Step1_QueryStockNOTextBox_TextChanged);
            this.Step1_QueryStockNOTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Step1_QueryStockNOTextBox_KeyPress);
            this.Step1_QueryStockNOTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Step1_QueryStockNOTextBox_KeyUp);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 107);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(62, 12);
            this.label3.TabIndex = 6;
            this.label3.Text = "代碼 / 名稱";
            // 
            // Step1_AddAllSymbolBtn
            // 
            this.Step1_AddAllSymbolBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_ArrowLeft;
            this.Step1_AddAllSymbolBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Step1_AddAllSymbolBtn.Location = new System.Drawing.Point(273, 59);
            this.Step1_AddAllSymbolBtn.Name = "Step1_AddAllSymbolBtn";
            this.Step1_AddAllSymbolBtn.Size = new System.Drawing.Size(95, 25);
            this.Step1_AddAllSymbolBtn.TabIndex = 5;
            this.Step1_AddAllSymbolBtn.Text = "   全部加入";
            this.Step1_AddAllSymbolBtn.UseVisualStyleBackColor = true;
            this.Step1_AddAllSymbolBtn.Click += new System.EventHandler(this.Step1_AddAllSymbolBtn_Click);
            // 
            // Step1_QuerySubGroupComboBox
            // 
            this.Step1_QuerySubGroupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Step1_QuerySubGroupComboBox.FormattingEnabled = true;
            this.Step1_QuerySubGroupComboBox.Location = new System.Drawing.Point(97, 61);
            this.Step1_QuerySubGroupComboBox.Name = "Step1_QuerySubGroupComboBox";
            this.Step1_QuerySubGroupComboBox.Size = new System.Drawing.Size(170, 20);
            this.Step1_QuerySubGroupComboBox.TabIndex = 3;
            this.Step1_QuerySubGroupComboBox.SelectedIndexChanged += new System.EventHandler(this.Step1_QuerySubGroupComboBox_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "產業 / 組合";
            // 
            // Step1_QueryMainGroupComboBox
            // 
            this.Step1_QueryMainGroupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Step1_QueryMainGroupComboBox.FormattingEnabled = true;
            this.Step1_QueryMainGroupComboBox.Location = new System.Drawing.Point(97, 21);
            this.Step1_QueryMainGroupComboBox.Name = "Step1_QueryMainGroupComboBox";
            this.Step1_QueryMainGroupComboBox.Size = new System.Drawing.Size(170, 20);
            this.Step1_QueryMainGroupComboBox.TabIndex = 1;
            this.Step1_QueryMainGroupComboBox.SelectedIndexChanged += new System.EventHandler(this.Step1_QueryMainGroupComboBox_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(62, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "市場 / 類別";
            // 
            // Step1_SelectionStockListGroupBox
            // 
            this.Step1_SelectionStockListGroupBox.Controls.Add(this.Step1_SelectionStockListView);
            this.Step1_SelectionStockListGroupBox.Controls.Add(this.Step1_DelBtn);
            this.Step1_SelectionStockListGroupBox.Controls.Add(this.Step1_MoveDownBtn);
            this.Step1_SelectionStockListGroupBox.Controls.Add(this.Step1_MoveUpBtn);
            this.Step1_SelectionStockListGroupBox.Controls.Add(this.Step1_OrderbyIDBtn);
            this.Step1_SelectionStockListGroupBox.Location = new System.Drawing.Point(10, 10);
            this.Step1_SelectionStockListGroupBox.Name = "Step1_SelectionStockListGroupBox";
            this.Step1_SelectionStockListGroupBox.Size = new System.Drawing.Size(256, 382);
            this.Step1_SelectionStockListGroupBox.TabIndex = 0;
            this.Step1_SelectionStockListGroupBox.TabStop = false;
            this.Step1_SelectionStockListGroupBox.Text = "已選商品";
            // 
            // Step1_SelectionStockListView
            // 
            this.Step1_SelectionStockListView.FullRowSelect = true;
            this.Step1_SelectionStockListView.GridLines = true;
            this.Step1_SelectionStockListView.Location = new System.Drawing.Point(7, 42);
            this.Step1_SelectionStockListView.Name = "Step1_SelectionStockListView";
            this.Step1_SelectionStockListView.Size = new System.Drawing.Size(243, 334);
            this.Step1_SelectionStockListView.TabIndex = 5;
            this.Step1_SelectionStockListView.UseCompatibleStateImageBehavior = false;
            this.Step1_SelectionStockListView.View = System.Windows.Forms.View.Details;
            // 
            // Step1_DelBtn
            // 
            this.Step1_DelBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_Delete;
            this.Step1_DelBtn.Location = new System.Drawing.Point(137, 10);
            this.Step1_DelBtn.Name = "Step1_DelBtn";
            this.Step1_DelBtn.Size = new System.Drawing.Size(29, 23);
            this.Step1_DelBtn.TabIndex = 4;
            this.Step1_DelBtn.UseVisualStyleBackColor = true;
            this.Step1_DelBtn.Click += new System.EventHandler(this.Step1_DelBtn_Click);
            // 
            // Step1_MoveDownBtn
            // 
            this.Step1_MoveDownBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_ArrowDown;
            this.Step1_MoveDownBtn.Location = new System.Drawing.Point(107, 10);
            this.Step1_MoveDownBtn.Name = "Step1_MoveDownBtn";
            this.Step1_MoveDownBtn.Size = new System.Drawing.Size(29, 23);
            this.Step1_MoveDownBtn.TabIndex = 3;
            this.Step1_MoveDownBtn.UseVisualStyleBackColor = true;
            this.Step1_MoveDownBtn.Click += new System.EventHandler(this.Step1_MoveDownBtn_Click);
            // 
            // Step1_MoveUpBtn
            // 
            this.Step1_MoveUpBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_ArrowUp;
            this.Step1_MoveUpBtn.Location = new System.Drawing.Point(77, 10);
            this.Step1_MoveUpBtn.Name = "Step1_MoveUpBtn";
            this.Step1_MoveUpBtn.Size = new System.Drawing.Size(29, 23);
            this.Step1_MoveUpBtn.TabIndex = 2;
            this.Step1_MoveUpBtn.UseVisualStyleBackColor = true;
            this.Step1_MoveUpBtn.Click += new System.EventHandler(this.Step1_MoveUpBtn_Click);
            // 
            // Step1_OrderbyIDBtn
            // 
            this.Step1_OrderbyIDBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_Sort;
            this.Step1_OrderbyIDBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Step1_OrderbyIDBtn.Location = new System.Drawing.Point(167, 10);
            this.Step1_OrderbyIDBtn.Name = "Step1_OrderbyIDBtn";
            this.Step1_OrderbyIDBtn.Size = new System.Drawing.Size(79, 23);
            this.Step1_OrderbyIDBtn.TabIndex = 1;
            this.Step1_OrderbyIDBtn.Text = "代碼順序";
            this.Step1_OrderbyIDBtn.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.Step1_OrderbyIDBtn.UseVisualStyleBackColor = true;
            this.Step1_OrderbyIDBtn.Click += new System.EventHandler(this.Step1_OrderbyIDBtn_Click);
            // 
            // Step2Panel
            // 
            this.Step2Panel.Controls.Add(this.Step2_AddFieldBtn);
            this.Step2Panel.Controls.Add(this.Step2_SelectRealTimeServerTypeGroupBox);
            this.Step2Panel.Controls.Add(this.Step2_CellSaveFormulaType2RadioBtn);
            this.Step2Panel.Controls.Add(this.Step2_CellSaveFormulaType1RadioBtn);
            this.Step2Panel.Controls.Add(this.Step2_QueryFieldGroupBox);
            this.Step2Panel.Controls.Add(this.Step2_SelectionFieldGroupBox);
            this.Step2Panel.Location = new System.Drawing.Point(3, 6);
            this.Step2Panel.Name = "Step2Panel";
            this.Step2Panel.Size = new System.Drawing.Size(709, 400);
            this.Step2Panel.TabIndex = 2;
            // 
            // Step2_AddFieldBtn
            // 
            this.Step2_AddFieldBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_Add;
            this.Step2_AddFieldBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Step2_AddFieldBtn.Location = new System.Drawing.Point(308, 167);
            this.Step2_AddFieldBtn.Name = "Step2_AddFieldBtn";
            this.Step2_AddFieldBtn.Size = new System.Drawing.Size(75, 25);
            this.Step2_AddFieldBtn.TabIndex = 5;
            this.Step2_AddFieldBtn.Text = "   加入";
            this.Step2_AddFieldBtn.UseVisualStyleBackColor = true;
            this.Step2_AddFieldBtn.Click += new System.EventHandler(this.Step2_AddFieldBtn_Click);
            // 
            // Step2_SelectRealTimeServerTypeGroupBox
            // 
            this.Step2_SelectRealTimeServerTypeGroupBox.Controls.Add(this.SelectRTType2RadioBox);
            this.Step2_SelectRealTimeServerTypeGroupBox.Controls.Add(this.SelectRTType1RadioBox);
            this.Step2_SelectRealTimeServerTypeGroupBox.Location = new System.Drawing.Point(408, 337);
            this.Step2_SelectRealTimeServerTypeGroupBox.Name = "Step2_SelectRealTimeServerTypeGroupBox";
            this.Step2_SelectRealTimeServerTypeGroupBox.Size = new System.Drawing.Size(295, 49);
            this.Step2_SelectRealTimeServerTypeGroupBox.TabIndex = 4;
            this.Step2_SelectRealTimeServerTypeGroupBox.TabStop = false;
            this.Step2_SelectRealTimeServerTypeGroupBox.Text = "選擇即時資料伺服器:";
            // 
            // SelectRTType2RadioBox
            // 
            this.SelectRTType2RadioBox.AutoSize = true;
            this.SelectRTType2RadioBox.Location = new System.Drawing.Point(130, 22);
            this.SelectRTType2RadioBox.Name = "SelectRTType2RadioBox";
            this.SelectRTType2RadioBox.Size = new System.Drawing.Size(82, 16);
            this.SelectRTType2RadioBox.TabIndex = 4;
            this.SelectRTType2RadioBox.Text = "RTD伺服器";
            this.SelectRTType2RadioBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.SelectRTType2RadioBox.UseVisualStyleBackColor = true;
            // 
            // SelectRTType1RadioBox
            // 
            this.SelectRTType1RadioBox.AutoSize = true;
            this.SelectRTType1RadioBox.Checked = true;
            this.SelectRTType1RadioBox.Location = new System.Drawing.Point(25, 22);
            this.SelectRTType1RadioBox.Name = "SelectRTType1RadioBox";
            this.SelectRTType1RadioBox.Size = new System.Drawing.Size(82, 16);
            this.SelectRTType1RadioBox.TabIndex = 3;
            this.SelectRTType1RadioBox.TabStop = true;
            this.SelectRTType1RadioBox.Text = "DDE伺服器";
            this.SelectRTType1RadioBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.SelectRTType1RadioBox.UseVisualStyleBackColor = true;
            // 
            // Step2_CellSaveFormulaType2RadioBtn
            // 
            this.Step2_CellSaveFormulaType2RadioBtn.AutoSize = true;
            this.Step2_CellSaveFormulaType2RadioBtn.Location = new System.Drawing.Point(425, 313);
            this.Step2_CellSaveFormulaType2RadioBtn.Name = "Step2_CellSaveFormulaType2RadioBtn";
            this.Step2_CellSaveFormulaType2RadioBtn.Size = new System.Drawing.Size(167, 16);
            this.Step2_CellSaveFormulaType2RadioBtn.TabIndex = 3;
            this.Step2_CellSaveFormulaType2RadioBtn.Text = "儲存格只記錄單一欄位公式";
            this.Step2_CellSaveFormulaType2RadioBtn.UseVisualStyleBackColor = true;
            this.Step2_CellSaveFormulaType2RadioBtn.CheckedChanged += new System.EventHandler(this.ToggleCellSaveFormulaTypeRadioBtn_CheckedChanged);
            // 
            // Step2_CellSaveFormulaType1RadioBtn
            // 
            this.Step2_CellSaveFormulaType1RadioBtn.AutoSize = true;
            this.Step2_CellSaveFormulaType1RadioBtn.Checked = true;
            this.Step2_CellSaveFormulaType1RadioBtn.Location = new System.Drawing.Point(425, 291);
            this.Step2_CellSaveFormulaType1RadioBtn.Name = "Step2_CellSaveFormulaType1RadioBtn";
            this.Step2_CellSaveFormulaType1RadioBtn.Size = new System.Drawing.Size(179, 16);
            this.Step2_CellSaveFormulaType1RadioBtn.TabIndex = 2;
            this.Step2_CellSaveFormulaType1RadioBtn.TabStop = true;
            this.Step2_CellSaveFormulaType1RadioBtn.Text = "儲存格紀錄所有選取欄位公式";
            this.Step2_CellSaveFormulaType1RadioBtn.UseVisualStyleBackColor = true;
            this.Step2_CellSaveFormulaType1RadioBtn.CheckedChanged += new System.EventHandler(this.ToggleCellSaveFormulaTypeRadioBtn_CheckedChanged);
            // 
            // Step2_QueryFieldGroupBox
            // 
            this.Step2_QueryFieldGroupBox.Controls.Add(this.Step2_QueryFieldListView);
            this.Step2_QueryFieldGroupBox.Controls.Add(this.Step2_QuoteFieldCategoryComboBox);
            this.Step2_QueryFieldGroupBox.Controls.Add(this.label4);
            this.Step2_QueryFieldGroupBox.Location = new System.Drawing.Point(408, 10);
            this.Step2_QueryFieldGroupBox.Name = "Step2_QueryFieldGroupBox";
            this.Step2_QueryFieldGroupBox.Size = new System.Drawing.Size(295, 275);
            this.Step2_QueryFieldGroupBox.TabIndex = 1;
            this.Step2_QueryFieldGroupBox.TabStop = false;
            this.Step2_QueryFieldGroupBox.Text = "查詢欄位";
            // 
            // Step2_QueryFieldListView
            // 
            this.Step2_QueryFieldListView.GridLines = true;
            this.Step2_QueryFieldListView.Location = new System.Drawing.Point(87, 47);
            this.Step2_QueryFieldListView.Name = "Step2_QueryFieldListView";
            this.Step2_QueryFieldListView.Size = new System.Drawing.Size(192, 222);
            this.Step2_QueryFieldListView.TabIndex = 11;
            this.Step2_QueryFieldListView.UseCompatibleStateImageBehavior = false;
            this.Step2_QueryFieldListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Step2_QueryFieldListView_MouseDoubleClick);
            // 
            // Step2_QuoteFieldCategoryComboBox
            // 
            this.Step2_QuoteFieldCategoryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Step2_QuoteFieldCategoryComboBox.FormattingEnabled = true;
            this.Step2_QuoteFieldCategoryComboBox.Location = new System.Drawing.Point(87, 21);
            this.Step2_QuoteFieldCategoryComboBox.Name = "Step2_QuoteFieldCategoryComboBox";
            this.Step2_QuoteFieldCategoryComboBox.Size = new System.Drawing.Size(192, 20);
            this.Step2_QuoteFieldCategoryComboBox.TabIndex = 2;
            this.Step2_QuoteFieldCategoryComboBox.SelectedIndexChanged += new System.EventHandler(this.Step2_QuoteFieldCategoryComboBox_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 26);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 12);
            this.label4.TabIndex = 1;
            this.label4.Text = "欄位類別";
            // 
            // Step2_SelectionFieldGroupBox
            // 
            this.Step2_SelectionFieldGroupBox.Controls.Add(this.Step2_DelBtn);
            this.Step2_SelectionFieldGroupBox.Controls.Add(this.Step2_MoveDownBtn);
            this.Step2_SelectionFieldGroupBox.Controls.Add(this.Step2_MoveUpBtn);
            this.Step2_SelectionFieldGroupBox.Controls.Add(this.Step2_SelectionFieldListView);
            this.Step2_SelectionFieldGroupBox.Location = new System.Drawing.Point(10, 10);
            this.Step2_SelectionFieldGroupBox.Name = "Step2_SelectionFieldGroupBox";
            this.Step2_SelectionFieldGroupBox.Size = new System.Drawing.Size(265, 382);
            this.Step2_SelectionFieldGroupBox.TabIndex = 0;
            this.Step2_SelectionFieldGroupBox.TabStop = false;
            this.Step2_SelectionFieldGroupBox.Text = "已選欄位";
            // 
            // Step2_DelBtn
            // 
            this.Step2_DelBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_Delete;
            this.Step2_DelBtn.Location = new System.Drawing.Point(228, 18);
            this.Step2_DelBtn.Name = "Step2_DelBtn";
            this.Step2_DelBtn.Size = new System.Drawing.Size(29, 23);
            this.Step2_DelBtn.TabIndex = 15;
            this.Step2_DelBtn.UseVisualStyleBackColor = true;
            this.Step2_DelBtn.Click += new System.EventHandler(this.Step2_DelBtn_Click);
            // 
            // Step2_MoveDownBtn
            // 
            this.Step2_MoveDownBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_ArrowDown;
            this.Step2_MoveDownBtn.Location = new System.Drawing.Point(198, 18);
            this.Step2_MoveDownBtn.Name = "Step2_MoveDownBtn";
            this.Step2_MoveDownBtn.Size = new System.Drawing.Size(29, 23);
            this.Step2_MoveDownBtn.TabIndex = 14;
            this.Step2_MoveDownBtn.UseVisualStyleBackColor = true;
            this.Step2_MoveDownBtn.Click += new System.EventHandler(this.Step2_MoveDownBtn_Click);
            // 
            // Step2_MoveUpBtn
            // 
            this.Step2_MoveUpBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_ArrowUp;
            this.Step2_MoveUpBtn.Location = new System.Drawing.Point(168, 18);
            this.Step2_MoveUpBtn.Name = "Step2_MoveUpBtn";
            this.Step2_MoveUpBtn.Size = new System.Drawing.Size(29, 23);
            this.Step2_MoveUpBtn.TabIndex = 13;
            this.Step2_MoveUpBtn.UseVisualStyleBackColor = true;
            this.Step2_MoveUpBtn.Click += new System.EventHandler(this.Step2_MoveUpBtn_Click);
            // 
            // Step2_SelectionFieldListView
            // 
            this.Step2_SelectionFieldListView.GridLines = true;
            this.Step2_SelectionFieldListView.Location = new System.Drawing.Point(6, 47);
            this.Step2_SelectionFieldListView.Name = "Step2_SelectionFieldListView";
            this.Step2_SelectionFieldListView.Size = new System.Drawing.Size(253, 329);
            this.Step2_SelectionFieldListView.TabIndex = 12;
            this.Step2_SelectionFieldListView.UseCompatibleStateImageBehavior = false;
            // 
            // PrevStepBtn
            // 
            this.PrevStepBtn.Location = new System.Drawing.Point(490, 449);
            this.PrevStepBtn.Name = "PrevStepBtn";
            this.PrevStepBtn.Size = new System.Drawing.Size(75, 23);
            this.PrevStepBtn.TabIndex = 1;
            this.PrevStepBtn.Text = "< 上一步(&B)";
            this.PrevStepBtn.UseVisualStyleBackColor = true;
            this.PrevStepBtn.Visible = false;
            this.PrevStepBtn.Click += new System.EventHandler(this.PrevStepBtn_Click);
            // 
            // FinishBtn
            // 
            this.FinishBtn.Location = new System.Drawing.Point(571, 449);
            this.FinishBtn.Name = "FinishBtn";
            this.FinishBtn.Size = new System.Drawing.Size(75, 23);
            this.FinishBtn.TabIndex = 2;
            this.FinishBtn.Text = "下一步(&N)";
            this.FinishBtn.UseVisualStyleBackColor = true;
            this.FinishBtn.Click += new System.EventHandler(this.FinishBtn_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Location = new System.Drawing.Point(652, 449);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(75, 23);
            this.CancelBtn.TabIndex = 3;
            this.CancelBtn.Text = "取消(&C)";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // StepTabControl
            // 
            this.StepTabControl.Controls.Add(this.Step1TabPage);
            this.StepTabControl.Controls.Add(this.Step2TabPage);
            this.StepTabControl.Location = new System.Drawing.Point(1, 3);
            this.StepTabControl.Name = "StepTabControl";
            this.StepTabControl.SelectedIndex = 0;
            this.StepTabControl.Size = new System.Drawing.Size(730, 440);
            this.StepTabControl.TabIndex = 4;
            this.StepTabControl.SelectedIndexChanged += new System.EventHandler(this.StepTabControl_SelectedIndexChanged);
            // 
            // Step1TabPage
            // 
            this.Step1TabPage.Controls.Add(this.Step1Panel);
            this.Step1TabPage.Location = new System.Drawing.Point(4, 22);
            this.Step1TabPage.Name = "Step1TabPage";
            this.Step1TabPage.Padding = new System.Windows.Forms.Padding(3);
            this.Step1TabPage.Size = new System.Drawing.Size(722, 414);
            this.Step1TabPage.TabIndex = 0;
            this.Step1TabPage.Text = "步驟一";
            this.Step1TabPage.UseVisualStyleBackColor = true;
            // 
            // Step2TabPage
            // 
            this.Step2TabPage.Controls.Add(this.Step2Panel);
            this.Step2TabPage.Location = new System.Drawing.Point(4, 22);
            this.Step2TabPage.Name = "Step2TabPage";
            this.Step2TabPage.Padding = new System.Windows.Forms.Padding(3);
            this.Step2TabPage.Size = new System.Drawing.Size(722, 414);
            this.Step2TabPage.TabIndex = 1;
            this.Step2TabPage.Text = "步驟二";
            this.Step2TabPage.UseVisualStyleBackColor = true;
            // 
            // QuoteWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(732, 479);
            this.Controls.Add(this.StepTabControl);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.FinishBtn);
            this.Controls.Add(this.PrevStepBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QuoteWizardForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "報價精靈";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.QuoteWizardForm_FormClosed);
            this.Load += new System.EventHandler(this.QuoteWizardForm_Load);
            this.Step1Panel.ResumeLayout(false);
            this.Step1_QueryStockListGroupBox.ResumeLayout(false);
            this.Step1_QueryStockListGroupBox.PerformLayout();
            this.Step1_SelectionStockListGroupBox.ResumeLayout(false);
            this.Step2Panel.ResumeLayout(false);
            this.Step2Panel.PerformLayout();
            this.Step2_SelectRealTimeServerTypeGroupBox.ResumeLayout(false);
            this.Step2_SelectRealTimeServerTypeGroupBox.PerformLayout();
            this.Step2_QueryFieldGroupBox.ResumeLayout(false);
            this.Step2_QueryFieldGroupBox.PerformLayout();
            this.Step2_SelectionFieldGroupBox.ResumeLayout(false);
            this.StepTabControl.ResumeLayout(false);
            this.Step1TabPage.ResumeLayout(false);
            this.Step2TabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel Step1Panel;
        private System.Windows.Forms.GroupBox Step1_SelectionStockListGroupBox;
        private System.Windows.Forms.Button Step1_DelBtn;
        private System.Windows.Forms.Button Step1_MoveDownBtn;
        private System.Windows.Forms.Button Step1_MoveUpBtn;
        private System.Windows.Forms.Button Step1_OrderbyIDBtn;
        private System.Windows.Forms.GroupBox Step1_QueryStockListGroupBox;
        private System.Windows.Forms.Button Step1_SearchSymbolBtn;
        private System.Windows.Forms.Button Step1_AddOneSymbolBtn;
        private System.Windows.Forms.TextBox Step1_QueryStockNOTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button Step1_AddAllSymbolBtn;
        private System.Windows.Forms.ComboBox Step1_QuerySubGroupComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox Step1_QueryMainGroupComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel Step2Panel;
        private System.Windows.Forms.GroupBox Step2_QueryFieldGroupBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox Step2_SelectionFieldGroupBox;
        private System.Windows.Forms.ComboBox Step2_QuoteFieldCategoryComboBox;
        private System.Windows.Forms.GroupBox Step2_SelectRealTimeServerTypeGroupBox;
        private System.Windows.Forms.RadioButton Step2_CellSaveFormulaType2RadioBtn;
        private System.Windows.Forms.RadioButton Step2_CellSaveFormulaType1RadioBtn;
        private System.Windows.Forms.RadioButton SelectRTType2RadioBox;
        private System.Windows.Forms.RadioButton SelectRTType1RadioBox;
        private System.Windows.Forms.Button Step2_AddFieldBtn;
        private System.Windows.Forms.Button PrevStepBtn;
        private System.Windows.Forms.Button FinishBtn;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.TabControl StepTabControl;
        private System.Windows.Forms.TabPage Step1TabPage;
        private System.Windows.Forms.TabPage Step2TabPage;
        private System.Windows.Forms.ListView Step1_QueryStockListView;
        private System.Windows.Forms.ListView Step1_SelectionStockListView;
        private System.Windows.Forms.ListView Step2_QueryFieldListView;
        private System.Windows.Forms.ListView Step2_SelectionFieldListView;
        private System.Windows.Forms.Button Step2_DelBtn;
        private System.Windows.Forms.Button Step2_MoveDownBtn;
        private System.Windows.Forms.Button Step2_MoveUpBtn;
    }
}
