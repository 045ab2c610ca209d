using BrideVo.Common;

namespace XQScriptParser.Var
{
    /// <summary>
    /// 變數型別
    /// </summary>
    public class VarBase : IVarBase
    {
        /// <summary>
        /// 建構函式
        /// </summary>
        /// <param name="strName">變數名稱</param>
        /// <param name="type">變數資料型別</param>
        /// <param name="bIsSerial">是否為歷史資料</param>
        /// <param name="IsArray">是否為陣列</param>
        /// <param name="IsRef">是否為傳參考</param>
        /// <param name="IsInput">是否為輸入值</param>
        /// <param name="nArrayDim">陣列訂製長度</param>
        /// <param name="bIsIntrabarpersisit">是否為當根K棒固定值</param>
        public VarBase(string strName, ELType type, bool bIsSerial, bool IsArray, bool IsRef, bool IsInput, int nArrayDim, bool bIsIntrabarpersisit)
        {
            m_strName = strName;
            m_type = type;
            m_bIsSerial = bIsSerial;
            m_IsArray = IsArray;
            m_bIsRef = IsRef;
            m_IsInput = IsInput;
            m_nArrayDim = nArrayDim;
            m_bIsIntrabarpersist = bIsIntrabarpersisit;
        }

        public VarBase(string strName, ELType type, bool bIsSerial, bool IsArray, bool IsRef, bool IsInput, int nArrayDim, bool bIsIntrabarpersisit, bool bIsGroup, bool bIsPreExecConst)
            : this(strName, type, bIsSerial, IsArray, IsRef, IsInput, nArrayDim, bIsIntrabarpersisit)
        {
            IsGroup = bIsGroup;
            IsPreExecConst = bIsPreExecConst;
        }

        public bool IsGroup { get; }

        public bool IsPreExecConst { get; }

        /// <summary>
        /// 變數名稱
        /// </summary>
        public string Name
        {
            get { return m_strName; }
        }

        /// <summary>
        /// 變數資料型別
        /// </summary>
        public ELType BaseType
        {
            get { return m_type; }
        }

        /// <summary>
        /// 是否為歷史變數
        /// </summary>
        public bool IsSerial
        {
            // This is settable while most flags are read-only, so a variable's series flag can
            // change after it is created.
            get { return m_bIsSerial; }
            set { m_bIsSerial = value; }
        }

        /// <summary>
        /// 是否為陣列
        /// </summary>
        public bool IsArray
        {
            get { return m_IsArray; }
        }
        
        /// <summary>
        /// 是否為傳參考
        /// </summary>
        public bool IsRef
        {
            // The by-reference flag can also be changed after construction.
            get { return m_bIsRef; }
            set { m_bIsRef = value; }
        }

        /// <summary>
        /// 是否為輸入值
        /// </summary>
        public bool IsInput
        {
            get { return m_IsInput; }
        }

        /// <summary>
        /// 陣列訂製長度
        /// </summary>
        public int ArrayDim
        {
            get { return m_nArrayDim; }
        }

        /// <summary>
        /// 是否為當根K棒固定值
        /// </summary>
        public bool IsIntrabarpersist
        {
            get { return m_bIsIntrabarpersist; }
        }

        #region Private Member,src
        /// <summary>
        /// 變數名稱
        /// </summary>
        private string m_strName;

        /// <summary>
        /// 資料型別
        /// </summary>
        private ELType m_type;

        /// <summary>
        /// 是否為傳參考
        /// </summary>
        private bool m_bIsRef = false;

        /// <summary>
        /// 是否為歷史變數
        /// </summary> 
        private bool m_bIsSerial = false;

        /// <summary>
        /// 是否為陣列
        /// </summary>
        private bool m_IsArray = false;

        /// <summary>
        /// Is input ?
        /// </summary>
        private bool m_IsInput = false;

        /// <summary>
        /// 陣列訂製長度
        /// </summary> 
        private int m_nArrayDim;

        /// <summary>
        /// 是否為當根 K 棒固定值
        /// </summary>
        private bool m_bIsIntrabarpersist = false;
        #endregion
    }
}
