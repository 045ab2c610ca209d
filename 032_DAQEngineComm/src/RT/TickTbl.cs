/*
 * Loads the tick.xml resource into maps from a tick type to the ordered list of RTField values
 * that type carries. A second map holds a list per type for the Pull variant. Init must run before
 * the getters, which return null for a type that was not loaded. Init clears the maps first, so
 * calling it again rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DAQEngineComm.RT
{
    public class TickTbl
    {
        /// <summary>
        /// Each Row needs an integer ID and a Data attribute of comma-separated integers. A
        /// duplicate ID makes Add throw, so Init logs and returns false, keeping the rows parsed
        /// before it.
        /// </summary>
        public bool Init()
        {
            bool bRet = false;
            m_mapTickType2RTFieldList.Clear();
            m_mapTickType2RTFieldListForNewPull.Clear();
            m_mapTickID2RTFieldList.Clear();
            string sFilePath = "tick.xml";
            
            string strXml = GlobalData.GetResourceTextFile(sFilePath);
            if (string.IsNullOrEmpty(strXml))
            {
                return bRet;
            }
            try
            {
                var xMainConfig = XDocument.Parse(strXml);
                var xTbl = xMainConfig.Element("Result");

                var xTicks = xTbl.Elements("Row");
                foreach (var xTick in xTicks)
                {
                    int nTickType = int.Parse(xTick.Attribute("ID").Value);//TickType
                    var strFields = xTick.Attribute("Data").Value;
                    // For example, Data="1,5,7" gives the RTField values 1, 5 and 7 in that order.
                    // An empty entry such as a trailing comma makes int.Parse throw when ToList
                    // runs, inside the try block.
                    var fields = strFields.Split(',');
                    var intFields = fields.Select(int.Parse);
                    List<RTField> lstRTFields = intFields.Cast<RTField>().ToList();
                    
                    m_mapTickType2RTFieldList.Add(nTickType, lstRTFields);

                    // Pull is optional and is parsed the same way as Data.
                    if(xTick.Attribute("Pull") != null)
                    {
                        var strFields_NewPull = xTick.Attribute("Pull").Value;
                        var fields_NewPull = strFields_NewPull.Split(',');
                        var intFields_NewPull = fields_NewPull.Select(int.Parse);
                        List<RTField> lstRTFields_NewPull = intFields_NewPull.Cast<RTField>().ToList();
                        m_mapTickType2RTFieldListForNewPull.Add(nTickType, lstRTFields_NewPull);
                    }
                    else
                    {
                        // Without Pull, the pull list is a separate copy of the Data list, so
                        // changing one list leaves the other unchanged.
                        m_mapTickType2RTFieldListForNewPull.Add(nTickType, new List<RTField>(lstRTFields));
                    }

                    
                }

                bRet = true;
            }
            catch (Exception ex)
            {
                GlobalData.LogError("Init TickTbl {0} {1}", ex.Message, ex.StackTrace);
            }	
            return bRet;
        }

        /// <summary>
        /// Returns the stored list itself, so a caller that modifies it changes the table.
        /// </summary>
        public List<RTField> GetTickFields_ByTickType(int nTickType)
        {
            if (m_mapTickType2RTFieldList.ContainsKey(nTickType))
            {
                return m_mapTickType2RTFieldList[nTickType];
            }
            return null;
        }
        public List<RTField> GetTickFields_ByTickType_ForNewPull(int nTickType)
        {
            if (m_mapTickType2RTFieldListForNewPull.ContainsKey(nTickType))
            {
                return m_mapTickType2RTFieldListForNewPull[nTickType];
            }
            return null;
        }
        /// <summary>
        /// Returns null when the tick ID has no entry.
        /// </summary>
        public List<RTField> GetTickFields_ByTickID(int nTickID)
        {
            if (m_mapTickID2RTFieldList.ContainsKey(nTickID))
            {
                return m_mapTickID2RTFieldList[nTickID];
            }
            return null;
        }

        Dictionary<int, List<RTField>> m_mapTickType2RTFieldList = new Dictionary<int, List<RTField>>();
        Dictionary<int, List<RTField>> m_mapTickType2RTFieldListForNewPull = new Dictionary<int, List<RTField>>();
        Dictionary<int , List<RTField>> m_mapTickID2RTFieldList = new Dictionary<int, List<RTField>>();
    }
}
