/*
 * Stores a set of KorteleData text fields in the drawing database under the key
 * "SKAITOP2_IRENGINIO_OD" and reads them back, using ReadDataFromNOD and WriteDataToNOD. The
 * constructor reads the stored list once and records whether it held anything. Open then copies
 * the first thirteen entries into the KorteleData held by this object, and IkeltPastabas copies
 * the note entries. Save rebuilds the list from KorteleData in a fixed order and writes it back.
 * Only a value's position in the list links it to its field, so the order in kortDataToList must
 * match both readers.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    /// <summary>
    /// Įrenginio objekto duomenys. Lygiai tokie pat, kaip ir BaseParams klasėje.
    /// </summary>
    public class IrenginioObjektoDuomenys
    {
        /// <summary>
        /// Set only by the constructor: true when the list stored under the key had at least one
        /// entry.
        /// </summary>
        public bool yraDuomenysBrezinyje { get; set; }

        private KorteleData m_kortData;
        private Transaction m_acTrans;
        private Database m_acCurDb;

        /// <summary>
        /// Values sit in fixed positions: indexes 0–12 hold the address, object, Kv_paz, VP and
        /// Data fields, and indexes 13–18 hold Pastaba2–Pastaba7.
        /// </summary>
        private List<string> m_dataList;
      
        public IrenginioObjektoDuomenys(ref KorteleData kortData, Transaction acTrans, Database acCurDb)
        {
            m_kortData = kortData;
            m_acTrans = acTrans;
            m_acCurDb = acCurDb;

            // The read happens only here. Open and IkeltPastabas later work from this list, and
            // Save clears and refills it, so an Open after a Save sees the newly saved values.
            m_dataList = m_acCurDb.ReadDataFromNOD(m_acTrans, "SKAITOP2_IRENGINIO_OD");

            if (m_dataList.Count == 0)
            {
                yraDuomenysBrezinyje = false;
                return;
            }

            yraDuomenysBrezinyje = true;
        }

        #region METHODS

        public void Save()
        {
            // Save rebuilds the list first so the written entries match the current KorteleData
            // values and replace whatever the constructor read.
            kortDataToList();
            m_acCurDb.WriteDataToNOD(m_acTrans, "SKAITOP2_IRENGINIO_OD", m_dataList);
        }

        public void Open()
        {
            // Open fills only indexes 0–12. The notes load through IkeltPastabas, so a caller that
            // wants them must call both.
            listToKortData();
        }

        public void IkeltPastabas()
        {
            // The loop starts at 13 so it touches only note entries. A stored list of exactly 13
            // entries leaves the notes unchanged, and any entries past index 18 are ignored.
            for (int i = 13; i < m_dataList.Count; i++)
            {
                switch (i)
                {
                    case 13: m_kortData.Pastaba2 = m_dataList[i]; break;
                    case 14: m_kortData.Pastaba3 = m_dataList[i]; break;
                    case 15: m_kortData.Pastaba4 = m_dataList[i]; break;
                    case 16: m_kortData.Pastaba5 = m_dataList[i]; break;
                    case 17: m_kortData.Pastaba6 = m_dataList[i]; break;
                    case 18: m_kortData.Pastaba7 = m_dataList[i]; break;
                    default: break;
                }
            }
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Perrašo KorteleData į List
        /// </summary>
        private void kortDataToList()
        {
            // Clearing first keeps the positions fixed. Without it, the new values would be
            // appended after the old ones and land at the wrong indexes when read back.
            m_dataList.Clear();

            m_dataList.Add(m_kortData.Adresas);
            m_dataList.Add(m_kortData.Objektas1);
            m_dataList.Add(m_kortData.Objektas2);
            m_dataList.Add(m_kortData.Objektas3);
            m_dataList.Add(m_kortData.Kv_paz1);
            m_dataList.Add(m_kortData.Kv_paz2);
            m_dataList.Add(m_kortData.Kv_paz3);
            m_dataList.Add(m_kortData.VP1);
            m_dataList.Add(m_kortData.VP2);
            m_dataList.Add(m_kortData.VP3);
            m_dataList.Add(m_kortData.Data1);
            m_dataList.Add(m_kortData.Data2);
            m_dataList.Add(m_kortData.Data3);
            // Pastaba2–Pastaba7 go to indexes 13–18, the range IkeltPastabas reads back.
            m_dataList.Add(m_kortData.Pastaba2);
            m_dataList.Add(m_kortData.Pastaba3);
            m_dataList.Add(m_kortData.Pastaba4);
            m_dataList.Add(m_kortData.Pastaba5);
            m_dataList.Add(m_kortData.Pastaba6);
            m_dataList.Add(m_kortData.Pastaba7);
        }

        /// <summary>
        /// Perrašo iš List į KorteleData
        /// </summary>
        private void listToKortData()
        {
            // The switch on the index maps each position to its field. A list with fewer than 13
            // entries sets only the leading fields, and indexes 13 and above are left to
            // IkeltPastabas.
            for (int i = 0; i < m_dataList.Count; i++)
            {
                switch (i)
                {
                    case 0: m_kortData.Adresas  = m_dataList[i]; break;
                    case 1: m_kortData.Objektas1 = m_dataList[i]; break;
                    case 2: m_kortData.Objektas2 = m_dataList[i]; break;
                    case 3: m_kortData.Objektas3 = m_dataList[i]; break;
                    case 4: m_kortData.Kv_paz1 = m_dataList[i]; break;
                    case 5: m_kortData.Kv_paz2 = m_dataList[i]; break;
                    case 6: m_kortData.Kv_paz3 = m_dataList[i]; break;
                    case 7: m_kortData.VP1 = m_dataList[i]; break;
                    case 8: m_kortData.VP2 = m_dataList[i]; break;
                    case 9: m_kortData.VP3 = m_dataList[i]; break;
                    case 10: m_kortData.Data1 = m_dataList[i]; break;
                    case 11: m_kortData.Data2 = m_dataList[i]; break;
                    case 12: m_kortData.Data3 = m_dataList[i]; break;
                    default: break;
                }
            }
        }

        #endregion
    }
}
