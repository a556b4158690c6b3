/*
 * Holds one card's fields for data binding: each field has a string value, a SolidColorBrush
 * background (its name plus B) and an error text (its name plus E), and each value setter also
 * copies its text into Data under the property's own name. The constructor fills lookup lists from
 * the classifier table, reads the entity's layout values into m_data and, by reflection on
 * m_KortType, into the properties, then runs ReCalculate so each H level and S distance pair
 * agrees with Altitude. SetPipeData, the VA/VV conversions and ClearCardRow edit the twelve pipe
 * rows through names such as "H_vv" + n. IsValid marks failing layout fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Media;

namespace SkaiTopas
{
    public class KorteleData : INotifyPropertyChanged
    {
        /// <summary>
        /// Definition row of the card's entity. IsValid asks it for the TIOS row whose name equals
        /// each layout key, and that row supplies the key's own validation rule and message.
        /// </summary>
        private SkaiTopasDataSet.TIO_Row m_TIOrow;
        /// <summary>
        /// Layout values from the entity's XDATA, keyed by property name. Its key set decides which
        /// properties the constructor fills and which fields IsValid checks. It is kept apart from
        /// Data: property setters only update Data, while ReCalculate and CalculateCardRow also
        /// write normalized and derived values here, which adds a key if the layout lacked it.
        /// </summary>
        private Dictionary<String, String> m_data;

        /// <summary>
        /// Backing text of the value properties below, one per field. Each stays null until its
        /// setter first receives a different value, so fields the layout does not mention read as
        /// null.
        /// </summary>
        private string kort_nr, nom_nr, tinklo_pav, ireng_pav, adresas, medz_dan, medz_zem, medziaga, medz_lub, medz_dug,
            matm_dan, matm_lub, matm_dug, altitude, h_pavirs, h_virsus, h_apacia, lipynes, yra_vand, yra_duju,
            pastaba1, pastaba2, pastaba3, pastaba4, pastaba5, pastaba6, pastaba7, objektas1, objektas2, objektas3,
            kv_paz1, kv_paz2, kv_paz3, vp1, vp2, vp3, data1, data2, data3,
            medz1, diam_i1, diam_v1, h_vv1, h_va1, medz2, diam_i2, diam_v2, h_vv2, h_va2,
            medz3, diam_i3, diam_v3, h_vv3, h_va3, medz4, diam_i4, diam_v4, h_vv4, h_va4,
            medz5, diam_i5, diam_v5, h_vv5, h_va5, medz6, diam_i6, diam_v6, h_vv6, h_va6,
            medz7, diam_i7, diam_v7, h_vv7, h_va7, medz8, diam_i8, diam_v8, h_vv8, h_va8,
            medz9, diam_i9, diam_v9, h_vv9, h_va9, medz10, diam_i10, diam_v10, h_vv10, h_va10,
            medz11, diam_i11, diam_v11, h_vv11, h_va11, medz12, diam_i12, diam_v12, h_vv12, h_va12,
            s_zem, s_lub, s_dug,
            s_vv1, s_vv2, s_vv3, s_vv4, s_vv5, s_vv6, s_vv7, s_vv8, s_vv9, s_vv10, s_vv11, s_vv12,
            s_va1, s_va2, s_va3, s_va4, s_va5, s_va6, s_va7, s_va8, s_va9, s_va10, s_va11, s_va12,
            kodas, kortele, paskirtis, busena;

        /// <summary>
        /// Background brushes of the fields. v1b to v12b and danb have no value field beside them;
        /// they are set from the entity's direction points and cover flag in the constructor and by
        /// SetPipeData.
        /// </summary>
        private SolidColorBrush kort_nrb, nom_nrb, tinklo_pavb, ireng_pavb, adresasb, medz_danb, medz_zemb, medziagab, medz_lubb, medz_dugb,
            matm_danb, matm_lubb, matm_dugb, altitudeb, h_pavirsb, h_virsusb, h_apaciab, lipynesb, yra_vandb, yra_dujub,
            pastaba1b, pastaba2b, pastaba3b, pastaba4b, pastaba5b, pastaba6b, pastaba7b, objektas1b, objektas2b, objektas3b,
            kv_paz1b, kv_paz2b, kv_paz3b, vp1b, vp2b, vp3b, data1b, data2b, data3b,
            medz1b, diam_i1b, diam_v1b, h_vv1b, h_va1b, medz2b, diam_i2b, diam_v2b, h_vv2b, h_va2b,
            medz3b, diam_i3b, diam_v3b, h_vv3b, h_va3b, medz4b, diam_i4b, diam_v4b, h_vv4b, h_va4b,
            medz5b, diam_i5b, diam_v5b, h_vv5b, h_va5b, medz6b, diam_i6b, diam_v6b, h_vv6b, h_va6b,
            medz7b, diam_i7b, diam_v7b, h_vv7b, h_va7b, medz8b, diam_i8b, diam_v8b, h_vv8b, h_va8b,
            medz9b, diam_i9b, diam_v9b, h_vv9b, h_va9b, medz10b, diam_i10b, diam_v10b, h_vv10b, h_va10b,
            medz11b, diam_i11b, diam_v11b, h_vv11b, h_va11b, medz12b, diam_i12b, diam_v12b, h_vv12b, h_va12b,
            s_zemb, s_lubb, s_dugb,
            s_vv1b, s_vv2b, s_vv3b, s_vv4b, s_vv5b, s_vv6b, s_vv7b, s_vv8b, s_vv9b, s_vv10b, s_vv11b, s_vv12b,
            s_va1b, s_va2b, s_va3b, s_va4b, s_va5b, s_va6b, s_va7b, s_va8b, s_va9b, s_va10b, s_va11b, s_va12b,
            kodasb, korteleb, paskirtisb, busenab,
            v1b, v2b, v3b, v4b, v5b, v6b, v7b, v8b, v9b, v10b, v11b, v12b,
            danb;

        /// <summary>
        /// Error texts beside the fields. IsValid writes null into one when its field passes and
        /// the failure message when it does not.
        /// </summary>
        private string kort_nre, nom_nre, tinklo_pave, ireng_pave, adresase, medz_dane, medz_zeme, medziagae, medz_lube, medz_duge,
            matm_dane, matm_lube, matm_duge, altitudee, h_pavirse, h_virsuse, h_apaciae, lipynese, yra_vande, yra_dujue,
            pastaba1e, pastaba2e, pastaba3e, pastaba4e, pastaba5e, pastaba6e, pastaba7e, objektas1e, objektas2e, objektas3e,
            kv_paz1e, kv_paz2e, kv_paz3e, vp1e, vp2e, vp3e, data1e, data2e, data3e,
            medz1e, diam_i1e, diam_v1e, h_vv1e, h_va1e, medz2e, diam_i2e, diam_v2e, h_vv2e, h_va2e,
            medz3e, diam_i3e, diam_v3e, h_vv3e, h_va3e, medz4e, diam_i4e, diam_v4e, h_vv4e, h_va4e,
            medz5e, diam_i5e, diam_v5e, h_vv5e, h_va5e, medz6e, diam_i6e, diam_v6e, h_vv6e, h_va6e,
            medz7e, diam_i7e, diam_v7e, h_vv7e, h_va7e, medz8e, diam_i8e, diam_v8e, h_vv8e, h_va8e,
            medz9e, diam_i9e, diam_v9e, h_vv9e, h_va9e, medz10e, diam_i10e, diam_v10e, h_vv10e, h_va10e,
            medz11e, diam_i11e, diam_v11e, h_vv11e, h_va11e, medz12e, diam_i12e, diam_v12e, h_vv12e, h_va12e,
            s_zeme, s_lube, s_duge,
            s_vv1e, s_vv2e, s_vv3e, s_vv4e, s_vv5e, s_vv6e, s_vv7e, s_vv8e, s_vv9e, s_vv10e, s_vv11e, s_vv12e,
            s_va1e, s_va2e, s_va3e, s_va4e, s_va5e, s_va6e, s_va7e, s_va8e, s_va9e, s_va10e, s_va11e, s_va12e,
            kodase, kortelee, paskirtise, busenae;

        /// <summary>
        /// Needs a loaded MyCommands.DataSet and an entity whose Code exists in KTInklai. The order
        /// of steps matters: Data is pre-filled and m_KortType cached before the reflection loop,
        /// and ReCalculate runs only after every layout value is in place, because it reads
        /// Data["Altitude"] and the H/S fields.
        /// </summary>
        public KorteleData(TIOentity TIO)
        {
            // All eleven classifier lists exist before the loop runs, so a classifier with no rows
            // in the table leaves an empty list rather than null.
            InzinerinioObjektoMedziaga = new List<Classifier>();
            DugnoMedziaga = new List<Classifier>();
            ZemesMedziaga = new List<Classifier>();
            TaipNe = new List<Classifier>();
            DiametrasVidinis = new List<Classifier>();
            DiametrasIsorinis = new List<Classifier>();
            DangcioMatmuo = new List<Classifier>();
            DugnoMatmuo = new List<Classifier>();
            LipynesMedziagaKiekis = new List<Classifier>();
            GalimosBusenos = new List<Classifier>();
            GalimosPaskirtys = new List<Classifier>();

            // Each classifier row is routed by its Klasifikatorius text to exactly one list,
            // keeping the table's row order. A switch on a string compares exactly and
            // case-sensitively, so a row spelled differently falls to default and is dropped.
            foreach (SkaiTopasDataSet.Klasifikatoriai_Row classif in MyCommands.DataSet.Klasifikatoriai.Klasifikatoriai_Rows)
            {
                switch (classif.Klasifikatorius)
                {
                    case "INZINERINIO_OBJEKTO_MEDZIAGA":
                        // Every case builds its entry the same way, from the row's Reiksme and
                        // Apibudinimas, so adding a list means one more case here, one more list
                        // created above and one more property below.
                        InzinerinioObjektoMedziaga.Add(new Classifier(classif.Reiksme, classif.Apibudinimas));
                        break;
                    case "ZEMES_MEDZIAGA":
                        ZemesMedziaga.Add(new Classifier(classif.Reiksme, classif.Apibudinimas));
                        break;
                    case "TAIP_NE":
                        TaipNe.Add(new Classifier(classif.Reiksme, classif.Apibudinimas));
                        break;
                    // DIAMETRAS_ISORINIS and DIAMETRAS_VIDINIS rows feed separate lists; elsewhere
                    // in this class SetPipeData writes DiameterOutside into the Diam_i rows and
                    // DiameterInside into the Diam_v rows.
                    case "DIAMETRAS_ISORINIS":
                        DiametrasIsorinis.Add(new Classifier(classif.Reiksme, classif.Apibudinimas));
                        break;
                    case "DIAMETRAS_VIDINIS":
                        DiametrasVidinis.Add(new Classifier(classif.Reiksme, classif.Apibudinimas));
                        break;
                    case "DANGCIO_MATMUO":
                        DangcioMatmuo.Add(new Classifier(classif.Reiksme, classif.Apibudinimas));
                        break;
                    case "DUGNO_MATMUO":
                        DugnoMatmuo.Add(new Classifier(classif.Reiksme, classif.Apibudinimas));
                        break;
                    case "LIPYNES_MEDZIAGA_KIEKIS":
                        LipynesMedziagaKiekis.Add(new Classifier(classif.Reiksme, classif.Apibudinimas));
                        break;
                    case "DUGNO_MEDZIAGA":
                        DugnoMedziaga.Add(new Classifier(classif.Reiksme, classif.Apibudinimas));
                        break;
                    case "BUSENA":
                        GalimosBusenos.Add(new Classifier(classif.Reiksme, classif.Apibudinimas));
                        break;
                    case "INZINERINIO_IRENGINIO_PASKIRTIS":
                        GalimosPaskirtys.Add(new Classifier(classif.Reiksme, classif.Apibudinimas));
                        break;
                    // Rows of any other classifier are skipped, so the table may hold classifiers
                    // this card does not use.
                    default:
                        break;
                }
            }

            TinkloPavadinimas = new List<string>();
            // A one-item list holding the network name found by the entity's Code. The lookup's
            // result is dereferenced directly, so the code must exist in KTInklai for construction
            // to succeed.
            TinkloPavadinimas.Add(MyCommands.DataSet.KTInklai.FindByKodas(TIO.Code).Pavadinimas);
            IrenginioPavadinimas = MyCommands.DataSet.KTInklai.GetIrenginiaiList(TIO.Code);
            SiandienosData = new List<string>();
            // Today's local date as the year, a two-digit month and a two-digit day joined by
            // hyphens; D2 pads single digits, so month 3 becomes "03". Like TinkloPavadinimas it
            // is a one-item list.
            SiandienosData.Add(System.DateTime.Today.Year + "-" + System.DateTime.Today.Month.ToString("D2") + "-" + System.DateTime.Today.Day.ToString("D2"));


            // Kept for IsValid, which needs the entity's TIOS rows long after the constructor
            // returns.
            m_TIOrow = TIO.TIOrow;

            // Keys are property names of this class and values their texts; this dictionary drives
            // both loops below and IsValid.
            m_data = Functions.GetKorteleLayoutData(TIO.XDATAValueCollection);

            // Data gets every layout key with an empty text before any setter runs. A setter whose
            // incoming value equals the field's current null does nothing, so without this step
            // such a key would be missing and the Data[key] reads in IsValid and CalculateCardRow
            // would throw KeyNotFoundException.
            Data = new Dictionary<string, string>();
            foreach (string key in m_data.Keys)
            {
                Data.Add(key, "");
            }

            // Cached runtime type used by every reflection call in the class; it must be set
            // before the loop below, which is its first use.
            m_KortType = GetType();

            foreach (string key in m_data.Keys)
            {
                // Going through the property setter, not the field, puts the value into Data too
                // and raises PropertyChanged. Each key must name a public property of this class
                // exactly, letter case included; otherwise GetProperty returns null and SetValue
                // throws.
                m_KortType.GetProperty(key).SetValue(this, m_data[key], null);
                // Among the value properties only the S_ distance fields start with a capital S
                // (S_zem, S_lub, S_dug, S_vv1 to S_vv12, S_va1 to S_va12), and their B brush gets
                // the distance colour, the same colour IsValid restores for them.
                if (key.StartsWith("S"))
                    m_KortType.GetProperty(key + "B").SetValue(this, Constants.Kortele_DistanceColor, null);
            }

            // Normalizes Altitude and fills whichever side of each H/S pair is missing. Passing
            // false measures pipe distances from Altitude rather than from H_virsus.
            ReCalculate(false);

            // Twelve direction slots map to pipe rows with an offset of one: KorteleDirPoints[0]
            // colours V1B and KorteleDirPoints[11] colours V12B. The array needs at least twelve
            // entries; a null slot leaves that row's brush unset.
            for (int i = 0; i < 12; i++)
            {
                if (TIO.KorteleDirPoints[i] != null)
                    m_KortType.GetProperty("V" + (i + 1) + "B").SetValue(this, Constants.Kortele_PipeLinkedColor, null);
            }

            // The cover brush takes the same linked colour as the pipe rows only when HasWellCover
            // is true; otherwise DanB stays null.
            if (TIO.HasWellCover) DanB = Constants.Kortele_PipeLinkedColor;
        }

        #region LookupLists

        /// <summary>
        /// Lookup lists built once in the constructor. The properties cannot be reassigned, yet the
        /// lists themselves stay mutable.
        /// </summary>
        public List<String> SiandienosData { get; }
        public List<String> TinkloPavadinimas { get; }
        public List<String> IrenginioPavadinimas { get; }
        public List<Classifier> InzinerinioObjektoMedziaga { get; }
        public List<Classifier> DugnoMedziaga { get; }
        public List<Classifier> ZemesMedziaga { get; }
        public List<Classifier> TaipNe { get; }
        public List<Classifier> DiametrasVidinis { get; }
        public List<Classifier> DiametrasIsorinis { get; }
        public List<Classifier> DangcioMatmuo { get; }
        public List<Classifier> DugnoMatmuo { get; }
        public List<Classifier> LipynesMedziagaKiekis { get; }
        public List<Classifier> GalimosBusenos { get; }
        public List<Classifier> GalimosPaskirtys { get; }

        #endregion

        #region Private Properties

        /// <summary>
        /// Despite the region name this is public and settable. Every GetProperty call in the class
        /// goes through it, so assigning a different type would make name lookups run against that
        /// type's properties while SetValue still targets this instance.
        /// </summary>
        public System.Type m_KortType { get; set; }

        /// <summary>
        /// Write pipe parameter to the text box of the card row in the card.
        /// If the card has a value for the parameter and it does not match the passed parameter valueToWrite,
        /// then a message boz is shown in order inform the user.
        /// </summary>
        /// <param name="pi">Property info of the card.</param>
        /// <param name="valueToWrite">Value to be written.</param>
        private void writeCheckPipeProperty(PropertyInfo pi, string valueToWrite)
        {
            // The current value is turned into text with ToString, so the property must hold a
            // non-null string when this runs.
            string currentCardValue = pi.GetValue(this).ToString();
            // Three outcomes: an empty card value takes the incoming value; an equal non-empty
            // value leaves everything as it is; a different non-empty value is kept and the user
            // is warned. Within this method the card's existing value therefore always wins over
            // incoming data.
            if (currentCardValue.Length > 0)
            {
                if (currentCardValue != valueToWrite)
                {
                    // The warning names the property and shows both the card value and the
                    // incoming value. It offers only an OK button, so it informs without asking
                    // which value to keep.
                    System.Windows.MessageBox.Show("Savybės „" + pi.Name + "“ reikšmės nesutampa:" + 
                                                   "\n  Kortelėje – " + currentCardValue + 
                                                   "\n  Brėžinyje – " + valueToWrite +
                                                   "\nReikšmė į kortelę laikinai neįkelta!" +
                                                   "\nJeigu kortelės dialoge spausite „Gerai“, brėžinyje esanti reikšmė bus prilyginta kortelėje esančiai reikšmei, kitu atveju reikšmė į kortelę bus įkelta",
                        "Pranešimas", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    // Returning leaves the card value untouched. The method is void, so
                    // SetPipeData cannot tell a refused write from an accepted one.
                    return;
                }
            }
            else
                pi.SetValue(this, valueToWrite, null);
        }

        #endregion

        /// <summary>
        /// Validates card data.
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            //Validates each value and fills the E-type property
            //with the error message of an invalid value.
            bool isValid = true;
            // Only layout keys are checked, including any that CalculateCardRow or ReCalculate
            // added to m_data; a field filled by another route but absent from m_data is not
            // validated.
            foreach (string key in m_data.Keys)
            {
                // Looks up the field's own definition by name; a null result means the entity
                // defines no rule for this key.
                SkaiTopasDataSet.TIOS_Row tios = m_TIOrow.FindTIOSrowByPavadinimas(key);

                bool valueIsValid = true;
                string errorMessage = null;


                // Each checked key needs both a B brush and an E text property; a layout key
                // without them makes GetProperty return null and the SetValue calls below throw.
                PropertyInfo propertyB = m_KortType.GetProperty(key + "B");
                PropertyInfo propertyE = m_KortType.GetProperty(key + "E");

                // Marks are reset before checking, so a field corrected since the previous call
                // loses its error brush and message. S fields get the distance colour back,
                // matching what the constructor gave them; all others become transparent.
                propertyE.SetValue(this, errorMessage, null);
                if (key.StartsWith("S"))
                    propertyB.SetValue(this, Constants.Kortele_DistanceColor, null);
                else
                    propertyB.SetValue(this, Constants.Kortele_TransparentBackground, null);

                // With a definition row, that row's ReiksmeYraTeisinga decides and supplies the
                // message; without one, the value goes to Functions.ValueIsValid with the
                // RealusisSkaicius type.
                if (tios != null)
                {
                    // Kort_nr is the one key with a fixed rule here, and only when it has a
                    // definition row: it must be non-empty, and the row's own check is skipped.
                    // Without a definition row it takes the generic check like any other key.
                    if (tios.Pavadinimas == "Kort_nr")
                    {
                        if (Data[key].Length == 0)
                        {
                            valueIsValid = false;
                            errorMessage = "atributas „Kort_nr“ turi būti užpildytas!";
                        }
                    }
                    else
                        valueIsValid = tios.ReiksmeYraTeisinga(Data[key], out errorMessage);
                }
                else
                    valueIsValid = Functions.ValueIsValid(key, Data[key], SkaiTopasDataSet.SavybesTipas.RealusisSkaicius, out errorMessage);

                // A failure does not stop the loop, so one call marks every failing field at once;
                // the returned result is the AND of all checks.
                if (!valueIsValid)
                {
                    propertyB.SetValue(this, Constants.Kortele_ErrorColor, null); ;
                    propertyE.SetValue(this, errorMessage, null);
                    isValid = false;
                }
            }

            // An empty layout has nothing to fail and returns true.
            return isValid;
        }

        /// <summary>
        /// Receives the card row distance value as a string.
        /// If it is a number, it is subtracted from the value of Altitude parameter and
        /// the result is written to the card as the altitude value of the card row.
        /// Otherwise the altitude value of the card row is subtracted from the value of Altitude parameter
        /// and the result is written to the card as the distance value of the card row.
        /// </summary>
        /// <param name="Altitude">The value of Altitude parameter.</param>
        /// <param name="H_tag">Altitude card row.</param>
        /// <param name="S_tag">Distance card row.</param>
        /// <param name="AltitudedigitsAfterDecimal"></param>
        private void CalculateCardRow(double Altitude, string H_tag, string S_tag, int AltitudedigitsAfterDecimal)
        {
            // Distance takes priority: a numeric S value always recomputes the H level, and the H
            // level is only used to derive S when S is not a number. When neither parses, both
            // fields keep their text and nothing is written.
            bool success = false;
            int digitsAferDecimal;

            // Data must hold S_tag and, for the fallback, H_tag; the dictionary indexer throws
            // KeyNotFoundException for a missing key.
            string distance = Data[S_tag];
            double distanceValue = distance.ToMyDouble(out success);
            if (success)
            {
                // The row uses at least as many decimals as Altitude, so
                // AltitudedigitsAfterDecimal acts as a floor. Example: Altitude 120.45 (2 digits)
                // with S "0.3" (1 digit) uses 2; the level is 120.45 − 0.3 = 120.15, and both
                // values go to AsString with 2.
                digitsAferDecimal = Functions.DigitsAfterDecimal(distance);
                if (AltitudedigitsAfterDecimal > digitsAferDecimal)
                    digitsAferDecimal = AltitudedigitsAfterDecimal;

                // The distance itself is rewritten too, so the user's "0.3" is replaced by the
                // text AsString gives for that digit count.
                distance = distanceValue.AsString(digitsAferDecimal);
                string level = (Altitude - distanceValue).AsString(digitsAferDecimal);

                // The derived level goes into m_data as well as through the property; writing by
                // key adds H_tag to m_data if the layout lacked it, which also brings it under
                // IsValid.
                m_data[H_tag] = level;
                m_KortType.GetProperty(H_tag).SetValue(this, level, null);
                m_KortType.GetProperty(S_tag).SetValue(this, distance, null);
                // Returning here means a stale H level next to a numeric S is overwritten, never
                // the reverse.
                return;
            }

            // Fallback for rows where only the level was entered: S = Altitude − H. Example:
            // Altitude 120.45 and H "119.2" give S 1.25, with 2 digits taken from Altitude.
            string cardLevel = Data[H_tag];
            double levelValue = cardLevel.ToMyDouble(out success);
            if (success)
            {
                digitsAferDecimal = Functions.DigitsAfterDecimal(cardLevel);
                if (AltitudedigitsAfterDecimal > digitsAferDecimal)
                    digitsAferDecimal = AltitudedigitsAfterDecimal;

                // The entered level is reformatted with the row's digit count and written back
                // along with the derived distance.
                cardLevel = levelValue.AsString(digitsAferDecimal);
                string calculatedDistance = (Altitude - levelValue).AsString(digitsAferDecimal);

                // Here the derived distance, not the level, is stored in m_data.
                m_data[S_tag] = calculatedDistance;
                m_KortType.GetProperty(H_tag).SetValue(this, cardLevel, null);
                m_KortType.GetProperty(S_tag).SetValue(this, calculatedDistance, null);
            }
        }

        /// <summary>
        /// Recalculates card layout by using the new value of Altitude parameter.
        /// </summary>
        public void ReCalculate(bool? PipeAltitudeFromCeiling = false)
        {
            bool success = false;
            // Data must contain Altitude, or the indexer throws before anything is parsed.
            string altitude = Data["Altitude"];

            double altitudeValue = altitude.ToMyDouble(out success);
            // An empty or non-numeric Altitude makes the whole method a no-op: no row is
            // normalized or derived.
            if (success) //convertation successful
            {
                int Altitudedigits;
                // Altitude's own decimal count becomes the minimum for every row recalculated
                // below, pipe rows included, even when they are measured from H_virsus.
                Altitudedigits = Functions.DigitsAfterDecimal(altitude);
                altitude = altitudeValue.AsString(Altitudedigits);
                m_data["Altitude"] = altitude;
                // The normalized text goes both into m_data and through the property, so bound
                // views see the reformatted Altitude.
                m_KortType.GetProperty("Altitude").SetValue(this, altitude, null);

                // The three fixed rows run first. H_virsus in particular may be derived here from
                // S_lub, and the pipe step below may then read that fresh value as its base.
                CalculateCardRow(altitudeValue, "H_pavirs", "S_zem", Altitudedigits);
                CalculateCardRow(altitudeValue, "H_virsus", "S_lub", Altitudedigits);
                CalculateCardRow(altitudeValue, "H_apacia", "S_dug", Altitudedigits);

                //recalculates S values for pipes
                //model: "S_xx1"
                if (PipeAltitudeFromCeiling == true)
                {
                    //in this case S gets recalculated to the upper lid
                    altitude = Data["H_virsus"];
                    // From here pipe distances become H_virsus − H instead of Altitude − H, and
                    // only a true argument selects this; false and null behave alike. Example:
                    // Altitude 100, H_virsus 99.8 and H_vv1 98.5 give S_vv1 1.3 with the option
                    // and 1.5 without. A non-numeric H_virsus ends the method and leaves all 24
                    // pipe rows as they were.
                    altitudeValue = altitude.ToMyDouble(out success); //altitude of the top of well
                    if (!success)
                        return;
                }

                // Each pass handles both level rows of one pipe, e.g. i = 3 covers H_vv3/S_vv3 and
                // H_va3/S_va3; a row with neither value numeric stays untouched.
                for (int i = 1; i <= 12; i++)
                {
                    CalculateCardRow(altitudeValue, "H_vv" + i.ToString(), "S_vv" + i.ToString(), Altitudedigits);
                    CalculateCardRow(altitudeValue, "H_va" + i.ToString(), "S_va" + i.ToString(), Altitudedigits);
                }
            }
        }

        /// <summary>
        /// Set's card row values based on the pipe values.
        /// Does not change the existing values of the card.
        /// If a card has a value in a represented card row and it does not match the corresponding passed parameter value,
        /// then a message boz is shown in order inform the user.
        /// </summary>
        /// <param name="Altitude">Pipe altitude at well start or end side.</param>
        /// <param name="Reading">Starts with 1v, 1a, 2v, 2a, etc. Represents the point position.</param>
        /// <param name="Material">Pipe material.</param>
        /// <param name="DiameterOutside">Pipe outside diameter.</param>
        /// <param name="DiameterInside">Pipe inside diameter.</param>
        /// <param name="Quantity">The number or pipes. If quantity is 4, then "4 x " is written before the diameter value.</param>
        public void SetPipeData(int Number, string Altitude, string Reading, string Material, string DiameterOutside, string DiameterInside, string Quantity = "")
        {
            // Number picks the pipe row, so it must be 1 to 12; for any other value no V, Medz,
            // Diam or H property exists, GetProperty returns null and the next call throws.
            string number = Number.ToString();

            PropertyInfo PipeBackground = m_KortType.GetProperty("V" + number + "B");
            // The row is coloured as linked before any value is compared, even when every incoming
            // string is empty.
            PipeBackground.SetValue(this, Constants.Kortele_PipeLinkedColor, null);

            // Each incoming value is applied only when non-empty, so an empty value never clears a
            // card field. All string arguments must be non-null because their Length is read.
            if (Material.Length > 0)
            {
                PropertyInfo MaterialProperty = m_KortType.GetProperty("Medz" + number);
                writeCheckPipeProperty(MaterialProperty, Material);
            }

            if (DiameterInside.Length > 0)
            {
                PropertyInfo DiameterInProperty = m_KortType.GetProperty("Diam_v" + number);
                // DiameterInside goes to the Diam_v row and DiameterOutside to Diam_i, each first
                // combined with Quantity by Functions.CardDiameter, so the text compared with the
                // card is the combined form, not the raw diameter.
                writeCheckPipeProperty(DiameterInProperty, Functions.CardDiameter(DiameterInside, Quantity));
            }

            if (DiameterOutside.Length > 0)
            {
                PropertyInfo DiameterOutProperty = m_KortType.GetProperty("Diam_i" + number);
                writeCheckPipeProperty(DiameterOutProperty, Functions.CardDiameter(DiameterOutside, Quantity));
            }

            if (Altitude.Length > 0)
            {
                bool success = false;

                // The last character of Reading picks the level row: "v" writes H_vv, "a" writes
                // H_va. EndsWith compares case-sensitively here, so "1V" or a bare "1" falls into
                // the third branch.
                if (Reading.EndsWith("v"))
                {
                    PropertyInfo AltitudeProperty = m_KortType.GetProperty("H_vv" + number);
                    writeCheckPipeProperty(AltitudeProperty, Altitude);
                    success = true;
                }
                else
                if (Reading.EndsWith("a"))
                {
                    PropertyInfo AltitudeProperty = m_KortType.GetProperty("H_va" + number);
                    writeCheckPipeProperty(AltitudeProperty, Altitude);
                    success = true;
                }
                else
                {
                    // Unknown reading: the altitude is compared with both level rows and a warning
                    // shown for each mismatch, but nothing is written and success stays false, so
                    // the distances are kept.
                    PropertyInfo AltitudeProperty = m_KortType.GetProperty("H_vv" + number);
                    string currentCardValue = AltitudeProperty.GetValue(this).ToString();
                    if (currentCardValue.Length > 0 && currentCardValue != Altitude)
                    {
                        System.Windows.MessageBox.Show("Savybės „" + AltitudeProperty.Name + "“ reikšmės nesutampa:" +
                                                       "\n  Kortelėje – " + currentCardValue +
                                                       "\n  Brėžinyje – " + Altitude +
                                                       "\nReikšmė į kortelę nebus neįkelta!" +
                                                       "\nJeigu kortelės dialoge spausite „Gerai“, brėžinyje esanti reikšmė bus prilyginta kortelėje esančiai reikšmei",
                            "Pranešimas", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    }

                    // The same check against H_va; one call can raise both warnings.
                    AltitudeProperty = m_KortType.GetProperty("H_va" + number);
                    currentCardValue = AltitudeProperty.GetValue(this).ToString();
                    if (currentCardValue.Length > 0 && currentCardValue != Altitude)
                    {
                        System.Windows.MessageBox.Show("Savybės „" + AltitudeProperty.Name + "“ reikšmės nesutampa:" +
                                                       "\n  Kortelėje – " + currentCardValue +
                                                       "\n  Brėžinyje – " + Altitude +
                                                       "\nReikšmė į kortelę nebus neįkelta!" +
                                                       "\nJeigu kortelės dialoge spausite „Gerai“, brėžinyje esanti reikšmė bus prilyginta kortelėje esančiai reikšmei",
                            "Pranešimas", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    }
                }

                // After a level write both distances of the row are emptied, because
                // CalculateCardRow prefers a numeric S; left in place, the old distances would
                // overwrite the new level at the next ReCalculate. This also runs when
                // writeCheckPipeProperty kept a differing card value, since that method reports
                // nothing back.
                if (success)
                {
                    PropertyInfo DistanceProperty = m_KortType.GetProperty("S_vv" + number);
                    DistanceProperty.SetValue(this, "", null);
                    DistanceProperty = m_KortType.GetProperty("S_va" + number);
                    DistanceProperty.SetValue(this, "", null);
                }

            }
        }

        /// <summary>
        /// Calculates the VA altitude value based on the the pipe inner diameter and the card row VV value.
        /// </summary>
        public void ReCalculateCardRowToVA(int PipeNumber)
        {
            // Number must be 1 to 12, and Diam_i, Diam_v and H_vv of the row must be keys of Data,
            // or the indexer throws.
            string Number = PipeNumber.ToString();

            string DiamIKey = "Diam_i" + Number;
            string DiamVKey = "Diam_v" + Number;

            string HVVKey = "H_vv" + Number;
            string SVVKey = "S_vv" + Number;

            string HVAKey = "H_va" + Number;

            string diamI = Data[DiamIKey];
            string diamV = Data[DiamVKey];
            string HVVlev = Data[HVVKey];

            bool diamIOk = MyExtensions.IsNumeric(diamI);
            bool diamVOk = MyExtensions.IsNumeric(diamV);
            bool HVVlevOk = MyExtensions.IsNumeric(HVVlev);

            // At least one diameter and the H_vv level must pass IsNumeric; otherwise an error box
            // is shown and the row is left as it was. The single | evaluates both plain bools,
            // which changes nothing here.
            if (diamIOk | diamVOk)
            {
                if (HVVlevOk)
                {
                    bool success;
                    double diameterValue = 0;
                    int i = 0;
                    int j = 0;
                    // The diameter used is Diam_i alone, Diam_v alone (it overwrites Diam_i when
                    // both are read), or the blend of both computed below.
                    if (diamIOk)
                    {
                        // Diameters are read as whole numbers with ToMyInteger, while levels go
                        // through ToMyDouble.
                        i = diamI.ToMyInteger(out success);
                        diameterValue = i;
                    }
                    if (diamVOk)
                    {
                        j = diamV.ToMyInteger(out success);
                        diameterValue = j;
                    }

                    if (diamIOk && diamVOk)
                    {
                        // With both diameters, i − j is divided as integers before conversion, so
                        // the half difference truncates: i = 110, j = 100 gives 5 and a
                        // diameterValue of 105; i = 111, j = 100 also gives 5 and 106.
                        double tmp = (i - j) / 2;
                        diameterValue = i - tmp;
                    }


                    // The diameter is divided by 1000 and subtracted from the H_vv level: H_vv
                    // 98.500 with diameterValue 105 gives 98.395, formatted with H_vv's own
                    // decimal count.
                    double altitudeValue = HVVlev.ToMyDouble(out success) - (diameterValue / 1000);
                    int altitudeDigits = Functions.DigitsAfterDecimal(HVVlev);
                    string value = altitudeValue.AsString(altitudeDigits);
                    // The row switches from a VV level to a VA level: H_vv and S_vv are emptied,
                    // H_va takes the new value, and ReCalculate with its default false then
                    // refreshes the distances of every row from Altitude.
                    m_KortType.GetProperty(HVVKey).SetValue(this, "", null);
                    m_KortType.GetProperty(SVVKey).SetValue(this, "", null);
                    m_KortType.GetProperty(HVAKey).SetValue(this, value, null);
                    ReCalculate();
                }
                else
                    System.Windows.MessageBox.Show("Vamzdžio viršaus altitudė turi būti skaičius!", "Klaida!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            else
                System.Windows.MessageBox.Show("Vamzdžio diametras turi būti skaičius!", "Klaida!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }

        /// <summary>
        /// Calculates the VV altitude value based on the the pipe inner diameter and the card row VA value.
        /// </summary>
        public void ReCalculateCardRowToVV(int PipeNumber)
        {
            // Mirror of ReCalculateCardRowToVA that turns a VA level back into a VV level, with
            // the same diameter choice, the same integer blend and the same error boxes.
            string Number = PipeNumber.ToString();

            string DiamIKey = "Diam_i" + Number;
            string DiamVKey = "Diam_v" + Number;

            string HVVKey = "H_vv" + Number;

            string HVAKey = "H_va" + Number;
            string SVAKey = "S_va" + Number;

            string diamI = Data[DiamIKey];
            string diamV = Data[DiamVKey];
            string HVAlev = Data[HVAKey];

            bool diamIOk = MyExtensions.IsNumeric(diamI);
            bool diamVOk = MyExtensions.IsNumeric(diamV);
            bool HVAlevOk = MyExtensions.IsNumeric(HVAlev);

            if (diamIOk | diamVOk)
            {
                if (HVAlevOk)
                {
                    bool success;
                    double diameterValue = 0;
                    int i = 0;
                    int j = 0;
                    if (diamIOk)
                    {
                        i = diamI.ToMyInteger(out success);
                        diameterValue = i;
                    }
                    if (diamVOk)
                    {
                        j = diamV.ToMyInteger(out success);
                        diameterValue = j;
                    }

                    if (diamIOk && diamVOk)
                    {
                        double tmp = (i - j) / 2;
                        diameterValue = i - tmp;
                    }


                    // Adds instead of subtracting: H_va 98.395 with diameterValue 105 gives
                    // 98.500, formatted with H_va's decimal count, so the two conversions undo
                    // each other for the same diameters.
                    double altitudeValue = HVAlev.ToMyDouble(out success) + (diameterValue / 1000);
                    int altitudeDigits = Functions.DigitsAfterDecimal(HVAlev);
                    string value = altitudeValue.AsString(altitudeDigits);
                    // Here H_va and S_va are emptied and H_vv receives the new level.
                    m_KortType.GetProperty(HVAKey).SetValue(this, "", null);
                    m_KortType.GetProperty(SVAKey).SetValue(this, "", null);
                    m_KortType.GetProperty(HVVKey).SetValue(this, value, null);
                    // ReCalculate runs with its default, measuring pipe distances from Altitude.
                    ReCalculate();
                }
                else
                    System.Windows.MessageBox.Show("Vamzdžio apačios altitudė turi būti skaičius!", "Klaida!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            else
                System.Windows.MessageBox.Show("Vamzdžio diametras turi būti skaičius!", "Klaida!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }

        /// <summary>
        /// Clears the text box values of the given card row.
        /// </summary>
        /// <param name="PipeNumber">Card row number to be cleared.</param>
        public void ClearCardRow(int PipeNumber)
        {
            // Empties the seven value fields of one row through their setters, so Data follows;
            // m_data, the row's brushes and its error texts keep their state, and no ReCalculate
            // runs. Number must be 1 to 12.
            string Number = PipeNumber.ToString();

            m_KortType.GetProperty("Diam_i" + Number).SetValue(this, "", null);
            m_KortType.GetProperty("Diam_v" + Number).SetValue(this, "", null);

            m_KortType.GetProperty("H_vv" + Number).SetValue(this, "", null);
            m_KortType.GetProperty("H_va" + Number).SetValue(this, "", null);
            m_KortType.GetProperty("S_vv" + Number).SetValue(this, "", null);
            m_KortType.GetProperty("S_va" + Number).SetValue(this, "", null);

            m_KortType.GetProperty("Medz" + Number).SetValue(this, "", null);
        }

        #region Eksportuot ITinklas (klaidos yra nagrinejamos perziurint sukurta Excel faila)
        /// <summary>
        /// Mirror of the value properties keyed by property name, read by IsValid,
        /// CalculateCardRow, ReCalculate and the VA/VV conversions. The setter is public: replacing
        /// the dictionary after construction makes later setters write into the new one, and every
        /// Data[key] read then needs its keys.
        /// </summary>
        public Dictionary<string, string> Data { get; set; }
        /// <summary>
        /// Every value property follows this pattern: on a real change it updates its field, copies
        /// the text into Data under its own name and raises PropertyChanged; assigning an equal
        /// value does nothing at all. Kort_nr is also the one key IsValid requires to be non-empty
        /// when it has a definition row.
        /// </summary>
        public string Kort_nr { get { return kort_nr; } set { if (kort_nr != value) { kort_nr = value; Data["Kort_nr"] = value; NotifyPropertyChanged("Kort_nr"); } } }
        public string Nom_nr { get { return nom_nr; } set { if (nom_nr != value) { nom_nr = value; Data["Nom_nr"] = value; NotifyPropertyChanged("Nom_nr"); } } }
        public string Tinklo_pav { get { return tinklo_pav; } set { if (tinklo_pav != value) { tinklo_pav = value; Data["Tinklo_pav"] = value; NotifyPropertyChanged("Tinklo_pav"); } } }
        public string Ireng_pav { get { return ireng_pav; } set { if (ireng_pav != value) { ireng_pav = value; Data["Ireng_pav"] = value; NotifyPropertyChanged("Ireng_pav"); } } }
        public string Adresas { get { return adresas; } set { if (adresas != value) { adresas = value; Data["Adresas"] = value; NotifyPropertyChanged("Adresas"); } } }
        public string Medz_dan { get { return medz_dan; } set { if (medz_dan != value) { medz_dan = value; Data["Medz_dan"] = value; NotifyPropertyChanged("Medz_dan"); } } }
        public string Medz_zem { get { return medz_zem; } set { if (medz_zem != value) { medz_zem = value; Data["Medz_zem"] = value; NotifyPropertyChanged("Medz_zem"); } } }
        public string Medziaga { get { return medziaga; } set { if (medziaga != value) { medziaga = value; Data["Medziaga"] = value; NotifyPropertyChanged("Medziaga"); } } }
        public string Medz_lub { get { return medz_lub; } set { if (medz_lub != value) { medz_lub = value; Data["Medz_lub"] = value; NotifyPropertyChanged("Medz_lub"); } } }
        public string Medz_dug { get { return medz_dug; } set { if (medz_dug != value) { medz_dug = value; Data["Medz_dug"] = value; NotifyPropertyChanged("Medz_dug"); } } }
        public string Matm_dan { get { return matm_dan; } set { if (matm_dan != value) { matm_dan = value; Data["Matm_dan"] = value; NotifyPropertyChanged("Matm_dan"); } } }
        public string Matm_lub { get { return matm_lub; } set { if (matm_lub != value) { matm_lub = value; Data["Matm_lub"] = value; NotifyPropertyChanged("Matm_lub"); } } }
        public string Matm_dug { get { return matm_dug; } set { if (matm_dug != value) { matm_dug = value; Data["Matm_dug"] = value; NotifyPropertyChanged("Matm_dug"); } } }
        /// <summary>
        /// Setting Altitude recalculates nothing by itself; a caller must run ReCalculate, which
        /// parses this value, reformats it and derives the H/S rows from it.
        /// </summary>
        public string Altitude { get { return altitude; } set { if (altitude != value) { altitude = value; Data["Altitude"] = value; NotifyPropertyChanged("Altitude"); } } }
        /// <summary>
        /// In ReCalculate H_pavirs pairs with S_zem, H_virsus with S_lub and H_apacia with S_dug;
        /// H_virsus is also the base for pipe distances when ReCalculate receives true.
        /// </summary>
        public string H_pavirs { get { return h_pavirs; } set { if (h_pavirs != value) { h_pavirs = value; Data["H_pavirs"] = value; NotifyPropertyChanged("H_pavirs"); } } }
        public string H_virsus { get { return h_virsus; } set { if (h_virsus != value) { h_virsus = value; Data["H_virsus"] = value; NotifyPropertyChanged("H_virsus"); } } }
        public string H_apacia { get { return h_apacia; } set { if (h_apacia != value) { h_apacia = value; Data["H_apacia"] = value; NotifyPropertyChanged("H_apacia"); } } }
        public string Lipynes { get { return lipynes; } set { if (lipynes != value) { lipynes = value; Data["Lipynes"] = value; NotifyPropertyChanged("Lipynes"); } } }
        public string Yra_vand { get { return yra_vand; } set { if (yra_vand != value) { yra_vand = value; Data["Yra_vand"] = value; NotifyPropertyChanged("Yra_vand"); } } }
        public string Yra_duju { get { return yra_duju; } set { if (yra_duju != value) { yra_duju = value; Data["Yra_duju"] = value; NotifyPropertyChanged("Yra_duju"); } } }
        /// <summary>
        /// Pastaba1 to Pastaba7, Objektas1 to Objektas3, Kv_paz1 to Kv_paz3 and VP1 to VP3 get no
        /// special handling here: they are loaded from the layout and, without a definition row,
        /// validated by the generic check.
        /// </summary>
        public string Pastaba1 { get { return pastaba1; } set { if (pastaba1 != value) { pastaba1 = value; Data["Pastaba1"] = value; NotifyPropertyChanged("Pastaba1"); } } }
        public string Pastaba2 { get { return pastaba2; } set { if (pastaba2 != value) { pastaba2 = value; Data["Pastaba2"] = value; NotifyPropertyChanged("Pastaba2"); } } }
        public string Pastaba3 { get { return pastaba3; } set { if (pastaba3 != value) { pastaba3 = value; Data["Pastaba3"] = value; NotifyPropertyChanged("Pastaba3"); } } }
        public string Pastaba4 { get { return pastaba4; } set { if (pastaba4 != value) { pastaba4 = value; Data["Pastaba4"] = value; NotifyPropertyChanged("Pastaba4"); } } }
        public string Pastaba5 { get { return pastaba5; } set { if (pastaba5 != value) { pastaba5 = value; Data["Pastaba5"] = value; NotifyPropertyChanged("Pastaba5"); } } }
        public string Pastaba6 { get { return pastaba6; } set { if (pastaba6 != value) { pastaba6 = value; Data["Pastaba6"] = value; NotifyPropertyChanged("Pastaba6"); } } }
        public string Pastaba7 { get { return pastaba7; } set { if (pastaba7 != value) { pastaba7 = value; Data["Pastaba7"] = value; NotifyPropertyChanged("Pastaba7"); } } }
        public string Objektas1 { get { return objektas1; } set { if (objektas1 != value) { objektas1 = value; Data["Objektas1"] = value; NotifyPropertyChanged("Objektas1"); } } }
        public string Objektas2 { get { return objektas2; } set { if (objektas2 != value) { objektas2 = value; Data["Objektas2"] = value; NotifyPropertyChanged("Objektas2"); } } }
        public string Objektas3 { get { return objektas3; } set { if (objektas3 != value) { objektas3 = value; Data["Objektas3"] = value; NotifyPropertyChanged("Objektas3"); } } }
        public string Kv_paz1 { get { return kv_paz1; } set { if (kv_paz1 != value) { kv_paz1 = value; Data["Kv_paz1"] = value; NotifyPropertyChanged("Kv_paz1"); } } }
        public string Kv_paz2 { get { return kv_paz2; } set { if (kv_paz2 != value) { kv_paz2 = value; Data["Kv_paz2"] = value; NotifyPropertyChanged("Kv_paz2"); } } }
        public string Kv_paz3 { get { return kv_paz3; } set { if (kv_paz3 != value) { kv_paz3 = value; Data["Kv_paz3"] = value; NotifyPropertyChanged("Kv_paz3"); } } }
        public string VP1 { get { return vp1; } set { if (vp1 != value) { vp1 = value; Data["VP1"] = value; NotifyPropertyChanged("VP1"); } } }
        public string VP2 { get { return vp2; } set { if (vp2 != value) { vp2 = value; Data["VP2"] = value; NotifyPropertyChanged("VP2"); } } }
        public string VP3 { get { return vp3; } set { if (vp3 != value) { vp3 = value; Data["VP3"] = value; NotifyPropertyChanged("VP3"); } } }
        /// <summary>
        /// Data1 to Data3 are ordinary fields stored in Data under the keys "Data1" to "Data3";
        /// they have no other link to the Data dictionary.
        /// </summary>
        public string Data1 { get { return data1; } set { if (data1 != value) { data1 = value; Data["Data1"] = value; NotifyPropertyChanged("Data1"); } } }
        public string Data2 { get { return data2; } set { if (data2 != value) { data2 = value; Data["Data2"] = value; NotifyPropertyChanged("Data2"); } } }
        public string Data3 { get { return data3; } set { if (data3 != value) { data3 = value; Data["Data3"] = value; NotifyPropertyChanged("Data3"); } } }
        /// <summary>
        /// Pipe row 1; rows 2 to 12 repeat the same five fields. SetPipeData fills them only when
        /// empty, ClearCardRow empties them, and an H field is rewritten by ReCalculate whenever
        /// its S partner holds a number.
        /// </summary>
        public string Medz1 { get { return medz1; } set { if (medz1 != value) { medz1 = value; Data["Medz1"] = value; NotifyPropertyChanged("Medz1"); } } }
        /// <summary>
        /// Diam_i receives SetPipeData's DiameterOutside and Diam_v its DiameterInside; the VA/VV
        /// conversions read both as whole numbers.
        /// </summary>
        public string Diam_i1 { get { return diam_i1; } set { if (diam_i1 != value) { diam_i1 = value; Data["Diam_i1"] = value; NotifyPropertyChanged("Diam_i1"); } } }
        public string Diam_v1 { get { return diam_v1; } set { if (diam_v1 != value) { diam_v1 = value; Data["Diam_v1"] = value; NotifyPropertyChanged("Diam_v1"); } } }
        /// <summary>
        /// H_vv and H_va are the two level fields of a row: a Reading ending in "v" writes H_vv,
        /// one ending in "a" writes H_va, and the VA/VV conversions move a level from one to the
        /// other.
        /// </summary>
        public string H_vv1 { get { return h_vv1; } set { if (h_vv1 != value) { h_vv1 = value; Data["H_vv1"] = value; NotifyPropertyChanged("H_vv1"); } } }
        public string H_va1 { get { return h_va1; } set { if (h_va1 != value) { h_va1 = value; Data["H_va1"] = value; NotifyPropertyChanged("H_va1"); } } }
        public string Medz2 { get { return medz2; } set { if (medz2 != value) { medz2 = value; Data["Medz2"] = value; NotifyPropertyChanged("Medz2"); } } }
        public string Diam_i2 { get { return diam_i2; } set { if (diam_i2 != value) { diam_i2 = value; Data["Diam_i2"] = value; NotifyPropertyChanged("Diam_i2"); } } }
        public string Diam_v2 { get { return diam_v2; } set { if (diam_v2 != value) { diam_v2 = value; Data["Diam_v2"] = value; NotifyPropertyChanged("Diam_v2"); } } }
        public string H_vv2 { get { return h_vv2; } set { if (h_vv2 != value) { h_vv2 = value; Data["H_vv2"] = value; NotifyPropertyChanged("H_vv2"); } } }
        public string H_va2 { get { return h_va2; } set { if (h_va2 != value) { h_va2 = value; Data["H_va2"] = value; NotifyPropertyChanged("H_va2"); } } }
        public string Medz3 { get { return medz3; } set { if (medz3 != value) { medz3 = value; Data["Medz3"] = value; NotifyPropertyChanged("Medz3"); } } }
        public string Diam_i3 { get { return diam_i3; } set { if (diam_i3 != value) { diam_i3 = value; Data["Diam_i3"] = value; NotifyPropertyChanged("Diam_i3"); } } }
        public string Diam_v3 { get { return diam_v3; } set { if (diam_v3 != value) { diam_v3 = value; Data["Diam_v3"] = value; NotifyPropertyChanged("Diam_v3"); } } }
        public string H_vv3 { get { return h_vv3; } set { if (h_vv3 != value) { h_vv3 = value; Data["H_vv3"] = value; NotifyPropertyChanged("H_vv3"); } } }
        public string H_va3 { get { return h_va3; } set { if (h_va3 != value) { h_va3 = value; Data["H_va3"] = value; NotifyPropertyChanged("H_va3"); } } }
        public string Medz4 { get { return medz4; } set { if (medz4 != value) { medz4 = value; Data["Medz4"] = value; NotifyPropertyChanged("Medz4"); } } }
        public string Diam_i4 { get { return diam_i4; } set { if (diam_i4 != value) { diam_i4 = value; Data["Diam_i4"] = value; NotifyPropertyChanged("Diam_i4"); } } }
        public string Diam_v4 { get { return diam_v4; } set { if (diam_v4 != value) { diam_v4 = value; Data["Diam_v4"] = value; NotifyPropertyChanged("Diam_v4"); } } }
        public string H_vv4 { get { return h_vv4; } set { if (h_vv4 != value) { h_vv4 = value; Data["H_vv4"] = value; NotifyPropertyChanged("H_vv4"); } } }
        public string H_va4 { get { return h_va4; } set { if (h_va4 != value) { h_va4 = value; Data["H_va4"] = value; NotifyPropertyChanged("H_va4"); } } }
        public string Medz5 { get { return medz5; } set { if (medz5 != value) { medz5 = value; Data["Medz5"] = value; NotifyPropertyChanged("Medz5"); } } }
        public string Diam_i5 { get { return diam_i5; } set { if (diam_i5 != value) { diam_i5 = value; Data["Diam_i5"] = value; NotifyPropertyChanged("Diam_i5"); } } }
        public string Diam_v5 { get { return diam_v5; } set { if (diam_v5 != value) { diam_v5 = value; Data["Diam_v5"] = value; NotifyPropertyChanged("Diam_v5"); } } }
        public string H_vv5 { get { return h_vv5; } set { if (h_vv5 != value) { h_vv5 = value; Data["H_vv5"] = value; NotifyPropertyChanged("H_vv5"); } } }
        public string H_va5 { get { return h_va5; } set { if (h_va5 != value) { h_va5 = value; Data["H_va5"] = value; NotifyPropertyChanged("H_va5"); } } }
        public string Medz6 { get { return medz6; } set { if (medz6 != value) { medz6 = value; Data["Medz6"] = value; NotifyPropertyChanged("Medz6"); } } }
        public string Diam_i6 { get { return diam_i6; } set { if (diam_i6 != value) { diam_i6 = value; Data["Diam_i6"] = value; NotifyPropertyChanged("Diam_i6"); } } }
        public string Diam_v6 { get { return diam_v6; } set { if (diam_v6 != value) { diam_v6 = value; Data["Diam_v6"] = value; NotifyPropertyChanged("Diam_v6"); } } }
        public string H_vv6 { get { return h_vv6; } set { if (h_vv6 != value) { h_vv6 = value; Data["H_vv6"] = value; NotifyPropertyChanged("H_vv6"); } } }
        public string H_va6 { get { return h_va6; } set { if (h_va6 != value) { h_va6 = value; Data["H_va6"] = value; NotifyPropertyChanged("H_va6"); } } }
        public string Medz7 { get { return medz7; } set { if (medz7 != value) { medz7 = value; Data["Medz7"] = value; NotifyPropertyChanged("Medz7"); } } }
        public string Diam_i7 { get { return diam_i7; } set { if (diam_i7 != value) { diam_i7 = value; Data["Diam_i7"] = value; NotifyPropertyChanged("Diam_i7"); } } }
        public string Diam_v7 { get { return diam_v7; } set { if (diam_v7 != value) { diam_v7 = value; Data["Diam_v7"] = value; NotifyPropertyChanged("Diam_v7"); } } }
        public string H_vv7 { get { return h_vv7; } set { if (h_vv7 != value) { h_vv7 = value; Data["H_vv7"] = value; NotifyPropertyChanged("H_vv7"); } } }
        public string H_va7 { get { return h_va7; } set { if (h_va7 != value) { h_va7 = value; Data["H_va7"] = value; NotifyPropertyChanged("H_va7"); } } }
        public string Medz8 { get { return medz8; } set { if (medz8 != value) { medz8 = value; Data["Medz8"] = value; NotifyPropertyChanged("Medz8"); } } }
        public string Diam_i8 { get { return diam_i8; } set { if (diam_i8 != value) { diam_i8 = value; Data["Diam_i8"] = value; NotifyPropertyChanged("Diam_i8"); } } }
        public string Diam_v8 { get { return diam_v8; } set { if (diam_v8 != value) { diam_v8 = value; Data["Diam_v8"] = value; NotifyPropertyChanged("Diam_v8"); } } }
        public string H_vv8 { get { return h_vv8; } set { if (h_vv8 != value) { h_vv8 = value; Data["H_vv8"] = value; NotifyPropertyChanged("H_vv8"); } } }
        public string H_va8 { get { return h_va8; } set { if (h_va8 != value) { h_va8 = value; Data["H_va8"] = value; NotifyPropertyChanged("H_va8"); } } }
        public string Medz9 { get { return medz9; } set { if (medz9 != value) { medz9 = value; Data["Medz9"] = value; NotifyPropertyChanged("Medz9"); } } }
        public string Diam_i9 { get { return diam_i9; } set { if (diam_i9 != value) { diam_i9 = value; Data["Diam_i9"] = value; NotifyPropertyChanged("Diam_i9"); } } }
        public string Diam_v9 { get { return diam_v9; } set { if (diam_v9 != value) { diam_v9 = value; Data["Diam_v9"] = value; NotifyPropertyChanged("Diam_v9"); } } }
        public string H_vv9 { get { return h_vv9; } set { if (h_vv9 != value) { h_vv9 = value; Data["H_vv9"] = value; NotifyPropertyChanged("H_vv9"); } } }
        public string H_va9 { get { return h_va9; } set { if (h_va9 != value) { h_va9 = value; Data["H_va9"] = value; NotifyPropertyChanged("H_va9"); } } }
        public string Medz10 { get { return medz10; } set { if (medz10 != value) { medz10 = value; Data["Medz10"] = value; NotifyPropertyChanged("Medz10"); } } }
        public string Diam_i10 { get { return diam_i10; } set { if (diam_i10 != value) { diam_i10 = value; Data["Diam_i10"] = value; NotifyPropertyChanged("Diam_i10"); } } }
        public string Diam_v10 { get { return diam_v10; } set { if (diam_v10 != value) { diam_v10 = value; Data["Diam_v10"] = value; NotifyPropertyChanged("Diam_v10"); } } }
        public string H_vv10 { get { return h_vv10; } set { if (h_vv10 != value) { h_vv10 = value; Data["H_vv10"] = value; NotifyPropertyChanged("H_vv10"); } } }
        public string H_va10 { get { return h_va10; } set { if (h_va10 != value) { h_va10 = value; Data["H_va10"] = value; NotifyPropertyChanged("H_va10"); } } }
        public string Medz11 { get { return medz11; } set { if (medz11 != value) { medz11 = value; Data["Medz11"] = value; NotifyPropertyChanged("Medz11"); } } }
        public string Diam_i11 { get { return diam_i11; } set { if (diam_i11 != value) { diam_i11 = value; Data["Diam_i11"] = value; NotifyPropertyChanged("Diam_i11"); } } }
        public string Diam_v11 { get { return diam_v11; } set { if (diam_v11 != value) { diam_v11 = value; Data["Diam_v11"] = value; NotifyPropertyChanged("Diam_v11"); } } }
        public string H_vv11 { get { return h_vv11; } set { if (h_vv11 != value) { h_vv11 = value; Data["H_vv11"] = value; NotifyPropertyChanged("H_vv11"); } } }
        public string H_va11 { get { return h_va11; } set { if (h_va11 != value) { h_va11 = value; Data["H_va11"] = value; NotifyPropertyChanged("H_va11"); } } }
        public string Medz12 { get { return medz12; } set { if (medz12 != value) { medz12 = value; Data["Medz12"] = value; NotifyPropertyChanged("Medz12"); } } }
        public string Diam_i12 { get { return diam_i12; } set { if (diam_i12 != value) { diam_i12 = value; Data["Diam_i12"] = value; NotifyPropertyChanged("Diam_i12"); } } }
        public string Diam_v12 { get { return diam_v12; } set { if (diam_v12 != value) { diam_v12 = value; Data["Diam_v12"] = value; NotifyPropertyChanged("Diam_v12"); } } }
        public string H_vv12 { get { return h_vv12; } set { if (h_vv12 != value) { h_vv12 = value; Data["H_vv12"] = value; NotifyPropertyChanged("H_vv12"); } } }
        public string H_va12 { get { return h_va12; } set { if (h_va12 != value) { h_va12 = value; Data["H_va12"] = value; NotifyPropertyChanged("H_va12"); } } }
        /// <summary>
        /// Distance fields. Their names start with S, which is how the constructor and IsValid
        /// choose the distance brush; each pairs with an H field in ReCalculate and is derived as
        /// base − H when it is not a number.
        /// </summary>
        public string S_zem { get { return s_zem; } set { if (s_zem != value) { s_zem = value; Data["S_zem"] = value; NotifyPropertyChanged("S_zem"); } } }
        public string S_lub { get { return s_lub; } set { if (s_lub != value) { s_lub = value; Data["S_lub"] = value; NotifyPropertyChanged("S_lub"); } } }
        public string S_dug { get { return s_dug; } set { if (s_dug != value) { s_dug = value; Data["S_dug"] = value; NotifyPropertyChanged("S_dug"); } } }
        /// <summary>
        /// S_vv and S_va of a pipe are both emptied by SetPipeData after a level is accepted, so
        /// the next ReCalculate derives them from the H values.
        /// </summary>
        public string S_vv1 { get { return s_vv1; } set { if (s_vv1 != value) { s_vv1 = value; Data["S_vv1"] = value; NotifyPropertyChanged("S_vv1"); } } }
        public string S_vv2 { get { return s_vv2; } set { if (s_vv2 != value) { s_vv2 = value; Data["S_vv2"] = value; NotifyPropertyChanged("S_vv2"); } } }
        public string S_vv3 { get { return s_vv3; } set { if (s_vv3 != value) { s_vv3 = value; Data["S_vv3"] = value; NotifyPropertyChanged("S_vv3"); } } }
        public string S_vv4 { get { return s_vv4; } set { if (s_vv4 != value) { s_vv4 = value; Data["S_vv4"] = value; NotifyPropertyChanged("S_vv4"); } } }
        public string S_vv5 { get { return s_vv5; } set { if (s_vv5 != value) { s_vv5 = value; Data["S_vv5"] = value; NotifyPropertyChanged("S_vv5"); } } }
        public string S_vv6 { get { return s_vv6; } set { if (s_vv6 != value) { s_vv6 = value; Data["S_vv6"] = value; NotifyPropertyChanged("S_vv6"); } } }
        public string S_vv7 { get { return s_vv7; } set { if (s_vv7 != value) { s_vv7 = value; Data["S_vv7"] = value; NotifyPropertyChanged("S_vv7"); } } }
        public string S_vv8 { get { return s_vv8; } set { if (s_vv8 != value) { s_vv8 = value; Data["S_vv8"] = value; NotifyPropertyChanged("S_vv8"); } } }
        public string S_vv9 { get { return s_vv9; } set { if (s_vv9 != value) { s_vv9 = value; Data["S_vv9"] = value; NotifyPropertyChanged("S_vv9"); } } }
        public string S_vv10 { get { return s_vv10; } set { if (s_vv10 != value) { s_vv10 = value; Data["S_vv10"] = value; NotifyPropertyChanged("S_vv10"); } } }
        public string S_vv11 { get { return s_vv11; } set { if (s_vv11 != value) { s_vv11 = value; Data["S_vv11"] = value; NotifyPropertyChanged("S_vv11"); } } }
        public string S_vv12 { get { return s_vv12; } set { if (s_vv12 != value) { s_vv12 = value; Data["S_vv12"] = value; NotifyPropertyChanged("S_vv12"); } } }
        public string S_va1 { get { return s_va1; } set { if (s_va1 != value) { s_va1 = value; Data["S_va1"] = value; NotifyPropertyChanged("S_va1"); } } }
        public string S_va2 { get { return s_va2; } set { if (s_va2 != value) { s_va2 = value; Data["S_va2"] = value; NotifyPropertyChanged("S_va2"); } } }
        public string S_va3 { get { return s_va3; } set { if (s_va3 != value) { s_va3 = value; Data["S_va3"] = value; NotifyPropertyChanged("S_va3"); } } }
        public string S_va4 { get { return s_va4; } set { if (s_va4 != value) { s_va4 = value; Data["S_va4"] = value; NotifyPropertyChanged("S_va4"); } } }
        public string S_va5 { get { return s_va5; } set { if (s_va5 != value) { s_va5 = value; Data["S_va5"] = value; NotifyPropertyChanged("S_va5"); } } }
        public string S_va6 { get { return s_va6; } set { if (s_va6 != value) { s_va6 = value; Data["S_va6"] = value; NotifyPropertyChanged("S_va6"); } } }
        public string S_va7 { get { return s_va7; } set { if (s_va7 != value) { s_va7 = value; Data["S_va7"] = value; NotifyPropertyChanged("S_va7"); } } }
        public string S_va8 { get { return s_va8; } set { if (s_va8 != value) { s_va8 = value; Data["S_va8"] = value; NotifyPropertyChanged("S_va8"); } } }
        public string S_va9 { get { return s_va9; } set { if (s_va9 != value) { s_va9 = value; Data["S_va9"] = value; NotifyPropertyChanged("S_va9"); } } }
        public string S_va10 { get { return s_va10; } set { if (s_va10 != value) { s_va10 = value; Data["S_va10"] = value; NotifyPropertyChanged("S_va10"); } } }
        public string S_va11 { get { return s_va11; } set { if (s_va11 != value) { s_va11 = value; Data["S_va11"] = value; NotifyPropertyChanged("S_va11"); } } }
        public string S_va12 { get { return s_va12; } set { if (s_va12 != value) { s_va12 = value; Data["S_va12"] = value; NotifyPropertyChanged("S_va12"); } } }

        /// <summary>
        /// GetProperty matches names exactly, so a layout key must be spelled "KODAS" in capitals
        /// to reach this property.
        /// </summary>
        public string KODAS { get { return kodas; } set { if (kodas != value) { kodas = value; Data["KODAS"] = value; NotifyPropertyChanged("KODAS"); } } }
        public string Kortele { get { return kortele; } set { if (kortele != value) { kortele = value; Data["Kortele"] = value; NotifyPropertyChanged("Kortele"); } } }
        /// <summary>
        /// Paskirtis and Busena, like KODAS and Kortele, are ordinary value properties; this class
        /// gives them only the generic load and validation.
        /// </summary>
        public string Paskirtis { get { return paskirtis; } set { if (paskirtis != value) { paskirtis = value; Data["Paskirtis"] = value; NotifyPropertyChanged("Paskirtis"); } } }
        public string Busena { get { return busena; } set { if (busena != value) { busena = value; Data["Busena"] = value; NotifyPropertyChanged("Busena"); } } }
        #endregion

        #region Details/Messages
        /// <summary>
        /// Brush properties follow the same pattern without touching Data. The != test compares
        /// brush references, so assigning the same shared constant again raises no event, while a
        /// new brush of the same colour does.
        /// </summary>
        public SolidColorBrush Kort_nrB { get { return kort_nrb; } set { if (kort_nrb != value) { kort_nrb = value; NotifyPropertyChanged("Kort_nrB"); } } }
        public SolidColorBrush Nom_nrB { get { return nom_nrb; } set { if (nom_nrb != value) { nom_nrb = value; NotifyPropertyChanged("Nom_nrB"); } } }
        public SolidColorBrush Tinklo_pavB { get { return tinklo_pavb; } set { if (tinklo_pavb != value) { tinklo_pavb = value; NotifyPropertyChanged("Tinklo_pavB"); } } }
        public SolidColorBrush Ireng_pavB { get { return ireng_pavb; } set { if (ireng_pavb != value) { ireng_pavb = value; NotifyPropertyChanged("Ireng_pavB"); } } }
        public SolidColorBrush AdresasB { get { return adresasb; } set { if (adresasb != value) { adresasb = value; NotifyPropertyChanged("AdresasB"); } } }
        public SolidColorBrush Medz_danB { get { return medz_danb; } set { if (medz_danb != value) { medz_danb = value; NotifyPropertyChanged("Medz_danB"); } } }
        public SolidColorBrush Medz_zemB { get { return medz_zemb; } set { if (medz_zemb != value) { medz_zemb = value; NotifyPropertyChanged("Medz_zemB"); } } }
        public SolidColorBrush MedziagaB { get { return medziagab; } set { if (medziagab != value) { medziagab = value; NotifyPropertyChanged("MedziagaB"); } } }
        public SolidColorBrush Medz_lubB { get { return medz_lubb; } set { if (medz_lubb != value) { medz_lubb = value; NotifyPropertyChanged("Medz_lubB"); } } }
        public SolidColorBrush Medz_dugB { get { return medz_dugb; } set { if (medz_dugb != value) { medz_dugb = value; NotifyPropertyChanged("Medz_dugB"); } } }
        public SolidColorBrush Matm_danB { get { return matm_danb; } set { if (matm_danb != value) { matm_danb = value; NotifyPropertyChanged("Matm_danB"); } } }
        public SolidColorBrush Matm_lubB { get { return matm_lubb; } set { if (matm_lubb != value) { matm_lubb = value; NotifyPropertyChanged("Matm_lubB"); } } }
        public SolidColorBrush Matm_dugB { get { return matm_dugb; } set { if (matm_dugb != value) { matm_dugb = value; NotifyPropertyChanged("Matm_dugB"); } } }
        /// <summary>
        /// IsValid sets this and every other non-S brush of a layout key to transparent when the
        /// field passes and to the error colour when it fails.
        /// </summary>
        public SolidColorBrush AltitudeB { get { return altitudeb; } set { if (altitudeb != value) { altitudeb = value; NotifyPropertyChanged("AltitudeB"); } } }
        public SolidColorBrush H_pavirsB { get { return h_pavirsb; } set { if (h_pavirsb != value) { h_pavirsb = value; NotifyPropertyChanged("H_pavirsB"); } } }
        public SolidColorBrush H_virsusB { get { return h_virsusb; } set { if (h_virsusb != value) { h_virsusb = value; NotifyPropertyChanged("H_virsusB"); } } }
        public SolidColorBrush H_apaciaB { get { return h_apaciab; } set { if (h_apaciab != value) { h_apaciab = value; NotifyPropertyChanged("H_apaciaB"); } } }
        public SolidColorBrush LipynesB { get { return lipynesb; } set { if (lipynesb != value) { lipynesb = value; NotifyPropertyChanged("LipynesB"); } } }
        public SolidColorBrush Yra_vandB { get { return yra_vandb; } set { if (yra_vandb != value) { yra_vandb = value; NotifyPropertyChanged("Yra_vandB"); } } }
        public SolidColorBrush Yra_dujuB { get { return yra_dujub; } set { if (yra_dujub != value) { yra_dujub = value; NotifyPropertyChanged("Yra_dujuB"); } } }
        public SolidColorBrush Pastaba1B { get { return pastaba1b; } set { if (pastaba1b != value) { pastaba1b = value; NotifyPropertyChanged("Pastaba1B"); } } }
        public SolidColorBrush Pastaba2B { get { return pastaba2b; } set { if (pastaba2b != value) { pastaba2b = value; NotifyPropertyChanged("Pastaba2B"); } } }
        public SolidColorBrush Pastaba3B { get { return pastaba3b; } set { if (pastaba3b != value) { pastaba3b = value; NotifyPropertyChanged("Pastaba3B"); } } }
        public SolidColorBrush Pastaba4B { get { return pastaba4b; } set { if (pastaba4b != value) { pastaba4b = value; NotifyPropertyChanged("Pastaba4B"); } } }
        public SolidColorBrush Pastaba5B { get { return pastaba5b; } set { if (pastaba5b != value) { pastaba5b = value; NotifyPropertyChanged("Pastaba5B"); } } }
        public SolidColorBrush Pastaba6B { get { return pastaba6b; } set { if (pastaba6b != value) { pastaba6b = value; NotifyPropertyChanged("Pastaba6B"); } } }
        public SolidColorBrush Pastaba7B { get { return pastaba7b; } set { if (pastaba7b != value) { pastaba7b = value; NotifyPropertyChanged("Pastaba7B"); } } }
        public SolidColorBrush Objektas1B { get { return objektas1b; } set { if (objektas1b != value) { objektas1b = value; NotifyPropertyChanged("Objektas1B"); } } }
        public SolidColorBrush Objektas2B { get { return objektas2b; } set { if (objektas2b != value) { objektas2b = value; NotifyPropertyChanged("Objektas2B"); } } }
        public SolidColorBrush Objektas3B { get { return objektas3b; } set { if (objektas3b != value) { objektas3b = value; NotifyPropertyChanged("Objektas3B"); } } }
        public SolidColorBrush Kv_paz1B { get { return kv_paz1b; } set { if (kv_paz1b != value) { kv_paz1b = value; NotifyPropertyChanged("Kv_paz1B"); } } }
        public SolidColorBrush Kv_paz2B { get { return kv_paz2b; } set { if (kv_paz2b != value) { kv_paz2b = value; NotifyPropertyChanged("Kv_paz2B"); } } }
        public SolidColorBrush Kv_paz3B { get { return kv_paz3b; } set { if (kv_paz3b != value) { kv_paz3b = value; NotifyPropertyChanged("Kv_paz3B"); } } }
        public SolidColorBrush VP1B { get { return vp1b; } set { if (vp1b != value) { vp1b = value; NotifyPropertyChanged("VP1B"); } } }
        public SolidColorBrush VP2B { get { return vp2b; } set { if (vp2b != value) { vp2b = value; NotifyPropertyChanged("VP2B"); } } }
        public SolidColorBrush VP3B { get { return vp3b; } set { if (vp3b != value) { vp3b = value; NotifyPropertyChanged("VP3B"); } } }
        public SolidColorBrush Data1B { get { return data1b; } set { if (data1b != value) { data1b = value; NotifyPropertyChanged("Data1B"); } } }
        public SolidColorBrush Data2B { get { return data2b; } set { if (data2b != value) { data2b = value; NotifyPropertyChanged("Data2B"); } } }
        public SolidColorBrush Data3B { get { return data3b; } set { if (data3b != value) { data3b = value; NotifyPropertyChanged("Data3B"); } } }
        /// <summary>
        /// Row field brushes follow their fields in IsValid; the row as a whole is marked through
        /// V1B to V12B instead.
        /// </summary>
        public SolidColorBrush Medz1B { get { return medz1b; } set { if (medz1b != value) { medz1b = value; NotifyPropertyChanged("Medz1B"); } } }
        public SolidColorBrush Diam_i1B { get { return diam_i1b; } set { if (diam_i1b != value) { diam_i1b = value; NotifyPropertyChanged("Diam_i1B"); } } }
        public SolidColorBrush Diam_v1B { get { return diam_v1b; } set { if (diam_v1b != value) { diam_v1b = value; NotifyPropertyChanged("Diam_v1B"); } } }
        public SolidColorBrush H_vv1B { get { return h_vv1b; } set { if (h_vv1b != value) { h_vv1b = value; NotifyPropertyChanged("H_vv1B"); } } }
        public SolidColorBrush H_va1B { get { return h_va1b; } set { if (h_va1b != value) { h_va1b = value; NotifyPropertyChanged("H_va1B"); } } }
        public SolidColorBrush Medz2B { get { return medz2b; } set { if (medz2b != value) { medz2b = value; NotifyPropertyChanged("Medz2B"); } } }
        public SolidColorBrush Diam_i2B { get { return diam_i2b; } set { if (diam_i2b != value) { diam_i2b = value; NotifyPropertyChanged("Diam_i2B"); } } }
        public SolidColorBrush Diam_v2B { get { return diam_v2b; } set { if (diam_v2b != value) { diam_v2b = value; NotifyPropertyChanged("Diam_v2B"); } } }
        public SolidColorBrush H_vv2B { get { return h_vv2b; } set { if (h_vv2b != value) { h_vv2b = value; NotifyPropertyChanged("H_vv2B"); } } }
        public SolidColorBrush H_va2B { get { return h_va2b; } set { if (h_va2b != value) { h_va2b = value; NotifyPropertyChanged("H_va2B"); } } }
        public SolidColorBrush Medz3B { get { return medz3b; } set { if (medz3b != value) { medz3b = value; NotifyPropertyChanged("Medz3B"); } } }
        public SolidColorBrush Diam_i3B { get { return diam_i3b; } set { if (diam_i3b != value) { diam_i3b = value; NotifyPropertyChanged("Diam_i3B"); } } }
        public SolidColorBrush Diam_v3B { get { return diam_v3b; } set { if (diam_v3b != value) { diam_v3b = value; NotifyPropertyChanged("Diam_v3B"); } } }
        public SolidColorBrush H_vv3B { get { return h_vv3b; } set { if (h_vv3b != value) { h_vv3b = value; NotifyPropertyChanged("H_vv3B"); } } }
        public SolidColorBrush H_va3B { get { return h_va3b; } set { if (h_va3b != value) { h_va3b = value; NotifyPropertyChanged("H_va3B"); } } }
        public SolidColorBrush Medz4B { get { return medz4b; } set { if (medz4b != value) { medz4b = value; NotifyPropertyChanged("Medz4B"); } } }
        public SolidColorBrush Diam_i4B { get { return diam_i4b; } set { if (diam_i4b != value) { diam_i4b = value; NotifyPropertyChanged("Diam_i4B"); } } }
        public SolidColorBrush Diam_v4B { get { return diam_v4b; } set { if (diam_v4b != value) { diam_v4b = value; NotifyPropertyChanged("Diam_v4B"); } } }
        public SolidColorBrush H_vv4B { get { return h_vv4b; } set { if (h_vv4b != value) { h_vv4b = value; NotifyPropertyChanged("H_vv4B"); } } }
        public SolidColorBrush H_va4B { get { return h_va4b; } set { if (h_va4b != value) { h_va4b = value; NotifyPropertyChanged("H_va4B"); } } }
        public SolidColorBrush Medz5B { get { return medz5b; } set { if (medz5b != value) { medz5b = value; NotifyPropertyChanged("Medz5B"); } } }
        public SolidColorBrush Diam_i5B { get { return diam_i5b; } set { if (diam_i5b != value) { diam_i5b = value; NotifyPropertyChanged("Diam_i5B"); } } }
        public SolidColorBrush Diam_v5B { get { return diam_v5b; } set { if (diam_v5b != value) { diam_v5b = value; NotifyPropertyChanged("Diam_v5B"); } } }
        public SolidColorBrush H_vv5B { get { return h_vv5b; } set { if (h_vv5b != value) { h_vv5b = value; NotifyPropertyChanged("H_vv5B"); } } }
        public SolidColorBrush H_va5B { get { return h_va5b; } set { if (h_va5b != value) { h_va5b = value; NotifyPropertyChanged("H_va5B"); } } }
        public SolidColorBrush Medz6B { get { return medz6b; } set { if (medz6b != value) { medz6b = value; NotifyPropertyChanged("Medz6B"); } } }
        public SolidColorBrush Diam_i6B { get { return diam_i6b; } set { if (diam_i6b != value) { diam_i6b = value; NotifyPropertyChanged("Diam_i6B"); } } }
        public SolidColorBrush Diam_v6B { get { return diam_v6b; } set { if (diam_v6b != value) { diam_v6b = value; NotifyPropertyChanged("Diam_v6B"); } } }
        public SolidColorBrush H_vv6B { get { return h_vv6b; } set { if (h_vv6b != value) { h_vv6b = value; NotifyPropertyChanged("H_vv6B"); } } }
        public SolidColorBrush H_va6B { get { return h_va6b; } set { if (h_va6b != value) { h_va6b = value; NotifyPropertyChanged("H_va6B"); } } }
        public SolidColorBrush Medz7B { get { return medz7b; } set { if (medz7b != value) { medz7b = value; NotifyPropertyChanged("Medz7B"); } } }
        public SolidColorBrush Diam_i7B { get { return diam_i7b; } set { if (diam_i7b != value) { diam_i7b = value; NotifyPropertyChanged("Diam_i7B"); } } }
        public SolidColorBrush Diam_v7B { get { return diam_v7b; } set { if (diam_v7b != value) { diam_v7b = value; NotifyPropertyChanged("Diam_v7B"); } } }
        public SolidColorBrush H_vv7B { get { return h_vv7b; } set { if (h_vv7b != value) { h_vv7b = value; NotifyPropertyChanged("H_vv7B"); } } }
        public SolidColorBrush H_va7B { get { return h_va7b; } set { if (h_va7b != value) { h_va7b = value; NotifyPropertyChanged("H_va7B"); } } }
        public SolidColorBrush Medz8B { get { return medz8b; } set { if (medz8b != value) { medz8b = value; NotifyPropertyChanged("Medz8B"); } } }
        public SolidColorBrush Diam_i8B { get { return diam_i8b; } set { if (diam_i8b != value) { diam_i8b = value; NotifyPropertyChanged("Diam_i8B"); } } }
        public SolidColorBrush Diam_v8B { get { return diam_v8b; } set { if (diam_v8b != value) { diam_v8b = value; NotifyPropertyChanged("Diam_v8B"); } } }
        public SolidColorBrush H_vv8B { get { return h_vv8b; } set { if (h_vv8b != value) { h_vv8b = value; NotifyPropertyChanged("H_vv8B"); } } }
        public SolidColorBrush H_va8B { get { return h_va8b; } set { if (h_va8b != value) { h_va8b = value; NotifyPropertyChanged("H_va8B"); } } }
        public SolidColorBrush Medz9B { get { return medz9b; } set { if (medz9b != value) { medz9b = value; NotifyPropertyChanged("Medz9B"); } } }
        public SolidColorBrush Diam_i9B { get { return diam_i9b; } set { if (diam_i9b != value) { diam_i9b = value; NotifyPropertyChanged("Diam_i9B"); } } }
        public SolidColorBrush Diam_v9B { get { return diam_v9b; } set { if (diam_v9b != value) { diam_v9b = value; NotifyPropertyChanged("Diam_v9B"); } } }
        public SolidColorBrush H_vv9B { get { return h_vv9b; } set { if (h_vv9b != value) { h_vv9b = value; NotifyPropertyChanged("H_vv9B"); } } }
        public SolidColorBrush H_va9B { get { return h_va9b; } set { if (h_va9b != value) { h_va9b = value; NotifyPropertyChanged("H_va9B"); } } }
        public SolidColorBrush Medz10B { get { return medz10b; } set { if (medz10b != value) { medz10b = value; NotifyPropertyChanged("Medz10B"); } } }
        public SolidColorBrush Diam_i10B { get { return diam_i10b; } set { if (diam_i10b != value) { diam_i10b = value; NotifyPropertyChanged("Diam_i10B"); } } }
        public SolidColorBrush Diam_v10B { get { return diam_v10b; } set { if (diam_v10b != value) { diam_v10b = value; NotifyPropertyChanged("Diam_v10B"); } } }
        public SolidColorBrush H_vv10B { get { return h_vv10b; } set { if (h_vv10b != value) { h_vv10b = value; NotifyPropertyChanged("H_vv10B"); } } }
        public SolidColorBrush H_va10B { get { return h_va10b; } set { if (h_va10b != value) { h_va10b = value; NotifyPropertyChanged("H_va10B"); } } }
        public SolidColorBrush Medz11B { get { return medz11b; } set { if (medz11b != value) { medz11b = value; NotifyPropertyChanged("Medz11B"); } } }
        public SolidColorBrush Diam_i11B { get { return diam_i11b; } set { if (diam_i11b != value) { diam_i11b = value; NotifyPropertyChanged("Diam_i11B"); } } }
        public SolidColorBrush Diam_v11B { get { return diam_v11b; } set { if (diam_v11b != value) { diam_v11b = value; NotifyPropertyChanged("Diam_v11B"); } } }
        public SolidColorBrush H_vv11B { get { return h_vv11b; } set { if (h_vv11b != value) { h_vv11b = value; NotifyPropertyChanged("H_vv11B"); } } }
        public SolidColorBrush H_va11B { get { return h_va11b; } set { if (h_va11b != value) { h_va11b = value; NotifyPropertyChanged("H_va11B"); } } }
        public SolidColorBrush Medz12B { get { return medz12b; } set { if (medz12b != value) { medz12b = value; NotifyPropertyChanged("Medz12B"); } } }
        public SolidColorBrush Diam_i12B { get { return diam_i12b; } set { if (diam_i12b != value) { diam_i12b = value; NotifyPropertyChanged("Diam_i12B"); } } }
        public SolidColorBrush Diam_v12B { get { return diam_v12b; } set { if (diam_v12b != value) { diam_v12b = value; NotifyPropertyChanged("Diam_v12B"); } } }
        public SolidColorBrush H_vv12B { get { return h_vv12b; } set { if (h_vv12b != value) { h_vv12b = value; NotifyPropertyChanged("H_vv12B"); } } }
        public SolidColorBrush H_va12B { get { return h_va12b; } set { if (h_va12b != value) { h_va12b = value; NotifyPropertyChanged("H_va12B"); } } }
        /// <summary>
        /// Distance brushes start with the distance colour in the constructor and return to it on
        /// each IsValid pass unless the field fails.
        /// </summary>
        public SolidColorBrush S_zemB { get { return s_zemb; } set { if (s_zemb != value) { s_zemb = value; NotifyPropertyChanged("S_zemB"); } } }
        public SolidColorBrush S_lubB { get { return s_lubb; } set { if (s_lubb != value) { s_lubb = value; NotifyPropertyChanged("S_lubB"); } } }
        public SolidColorBrush S_dugB { get { return s_dugb; } set { if (s_dugb != value) { s_dugb = value; NotifyPropertyChanged("S_dugB"); } } }
        public SolidColorBrush S_vv1B { get { return s_vv1b; } set { if (s_vv1b != value) { s_vv1b = value; NotifyPropertyChanged("S_vv1B"); } } }
        public SolidColorBrush S_vv2B { get { return s_vv2b; } set { if (s_vv2b != value) { s_vv2b = value; NotifyPropertyChanged("S_vv2B"); } } }
        public SolidColorBrush S_vv3B { get { return s_vv3b; } set { if (s_vv3b != value) { s_vv3b = value; NotifyPropertyChanged("S_vv3B"); } } }
        public SolidColorBrush S_vv4B { get { return s_vv4b; } set { if (s_vv4b != value) { s_vv4b = value; NotifyPropertyChanged("S_vv4B"); } } }
        public SolidColorBrush S_vv5B { get { return s_vv5b; } set { if (s_vv5b != value) { s_vv5b = value; NotifyPropertyChanged("S_vv5B"); } } }
        public SolidColorBrush S_vv6B { get { return s_vv6b; } set { if (s_vv6b != value) { s_vv6b = value; NotifyPropertyChanged("S_vv6B"); } } }
        public SolidColorBrush S_vv7B { get { return s_vv7b; } set { if (s_vv7b != value) { s_vv7b = value; NotifyPropertyChanged("S_vv7B"); } } }
        public SolidColorBrush S_vv8B { get { return s_vv8b; } set { if (s_vv8b != value) { s_vv8b = value; NotifyPropertyChanged("S_vv8B"); } } }
        public SolidColorBrush S_vv9B { get { return s_vv9b; } set { if (s_vv9b != value) { s_vv9b = value; NotifyPropertyChanged("S_vv9B"); } } }
        public SolidColorBrush S_vv10B { get { return s_vv10b; } set { if (s_vv10b != value) { s_vv10b = value; NotifyPropertyChanged("S_vv10B"); } } }
        public SolidColorBrush S_vv11B { get { return s_vv11b; } set { if (s_vv11b != value) { s_vv11b = value; NotifyPropertyChanged("S_vv11B"); } } }
        public SolidColorBrush S_vv12B { get { return s_vv12b; } set { if (s_vv12b != value) { s_vv12b = value; NotifyPropertyChanged("S_vv12B"); } } }
        public SolidColorBrush S_va1B { get { return s_va1b; } set { if (s_va1b != value) { s_va1b = value; NotifyPropertyChanged("S_va1B"); } } }
        public SolidColorBrush S_va2B { get { return s_va2b; } set { if (s_va2b != value) { s_va2b = value; NotifyPropertyChanged("S_va2B"); } } }
        public SolidColorBrush S_va3B { get { return s_va3b; } set { if (s_va3b != value) { s_va3b = value; NotifyPropertyChanged("S_va3B"); } } }
        public SolidColorBrush S_va4B { get { return s_va4b; } set { if (s_va4b != value) { s_va4b = value; NotifyPropertyChanged("S_va4B"); } } }
        public SolidColorBrush S_va5B { get { return s_va5b; } set { if (s_va5b != value) { s_va5b = value; NotifyPropertyChanged("S_va5B"); } } }
        public SolidColorBrush S_va6B { get { return s_va6b; } set { if (s_va6b != value) { s_va6b = value; NotifyPropertyChanged("S_va6B"); } } }
        public SolidColorBrush S_va7B { get { return s_va7b; } set { if (s_va7b != value) { s_va7b = value; NotifyPropertyChanged("S_va7B"); } } }
        public SolidColorBrush S_va8B { get { return s_va8b; } set { if (s_va8b != value) { s_va8b = value; NotifyPropertyChanged("S_va8B"); } } }
        public SolidColorBrush S_va9B { get { return s_va9b; } set { if (s_va9b != value) { s_va9b = value; NotifyPropertyChanged("S_va9B"); } } }
        public SolidColorBrush S_va10B { get { return s_va10b; } set { if (s_va10b != value) { s_va10b = value; NotifyPropertyChanged("S_va10B"); } } }
        public SolidColorBrush S_va11B { get { return s_va11b; } set { if (s_va11b != value) { s_va11b = value; NotifyPropertyChanged("S_va11B"); } } }
        public SolidColorBrush S_va12B { get { return s_va12b; } set { if (s_va12b != value) { s_va12b = value; NotifyPropertyChanged("S_va12B"); } } }

        public SolidColorBrush KODASB { get { return kodasb; } set { if (kodasb != value) { kodasb = value; NotifyPropertyChanged("KODASB"); } } }
        public SolidColorBrush KorteleB { get { return korteleb; } set { if (korteleb != value) { korteleb = value; NotifyPropertyChanged("KorteleB"); } } }
        public SolidColorBrush PaskirtisB { get { return paskirtisb; } set { if (paskirtisb != value) { paskirtisb = value; NotifyPropertyChanged("PaskirtisB"); } } }
        public SolidColorBrush BusenaB { get { return busenab; } set { if (busenab != value) { busenab = value; NotifyPropertyChanged("BusenaB"); } } }

        /// <summary>
        /// Row-link brushes, one per pipe row, set from KorteleDirPoints in the constructor and by
        /// SetPipeData. They have no value field and no layout key, and neither IsValid nor
        /// ClearCardRow resets them, so a row stays marked once linked.
        /// </summary>
        public SolidColorBrush V1B { get { return v1b; } set { if (v1b != value) { v1b = value; NotifyPropertyChanged("V1B"); } } }
        public SolidColorBrush V2B { get { return v2b; } set { if (v2b != value) { v2b = value; NotifyPropertyChanged("V2B"); } } }
        public SolidColorBrush V3B { get { return v3b; } set { if (v3b != value) { v3b = value; NotifyPropertyChanged("V3B"); } } }
        public SolidColorBrush V4B { get { return v4b; } set { if (v4b != value) { v4b = value; NotifyPropertyChanged("V4B"); } } }
        public SolidColorBrush V5B { get { return v5b; } set { if (v5b != value) { v5b = value; NotifyPropertyChanged("V5B"); } } }
        public SolidColorBrush V6B { get { return v6b; } set { if (v6b != value) { v6b = value; NotifyPropertyChanged("V6B"); } } }
        public SolidColorBrush V7B { get { return v7b; } set { if (v7b != value) { v7b = value; NotifyPropertyChanged("V7B"); } } }
        public SolidColorBrush V8B { get { return v8b; } set { if (v8b != value) { v8b = value; NotifyPropertyChanged("V8B"); } } }
        public SolidColorBrush V9B { get { return v9b; } set { if (v9b != value) { v9b = value; NotifyPropertyChanged("V9B"); } } }
        public SolidColorBrush V10B { get { return v10b; } set { if (v10b != value) { v10b = value; NotifyPropertyChanged("V10B"); } } }
        public SolidColorBrush V11B { get { return v11b; } set { if (v11b != value) { v11b = value; NotifyPropertyChanged("V11B"); } } }
        public SolidColorBrush V12B { get { return v12b; } set { if (v12b != value) { v12b = value; NotifyPropertyChanged("V12B"); } } }

        /// <summary>
        /// Cover brush with the same rules: set only when the entity's HasWellCover is true,
        /// otherwise left null.
        /// </summary>
        public SolidColorBrush DanB { get { return danb; } set { if (danb != value) { danb = value; NotifyPropertyChanged("DanB"); } } }

        /// <summary>
        /// Error texts follow the same change-only pattern without touching Data. IsValid writes
        /// null or the failure message; Kort_nrE, for instance, gets the fixed must-be-filled
        /// message when Kort_nr is empty and has a definition row.
        /// </summary>
        public string Kort_nrE { get { return kort_nre; } set { if (kort_nre != value) { kort_nre = value; NotifyPropertyChanged("Kort_nrE"); } } }
        public string Nom_nrE { get { return nom_nre; } set { if (nom_nre != value) { nom_nre = value; NotifyPropertyChanged("Nom_nrE"); } } }
        public string Tinklo_pavE { get { return tinklo_pave; } set { if (tinklo_pave != value) { tinklo_pave = value; NotifyPropertyChanged("Tinklo_pavE"); } } }
        public string Ireng_pavE { get { return ireng_pave; } set { if (ireng_pave != value) { ireng_pave = value; NotifyPropertyChanged("Ireng_pavE"); } } }
        public string AdresasE { get { return adresase; } set { if (adresase != value) { adresase = value; NotifyPropertyChanged("AdresasE"); } } }
        public string Medz_danE { get { return medz_dane; } set { if (medz_dane != value) { medz_dane = value; NotifyPropertyChanged("Medz_danE"); } } }
        public string Medz_zemE { get { return medz_zeme; } set { if (medz_zeme != value) { medz_zeme = value; NotifyPropertyChanged("Medz_zemE"); } } }
        public string MedziagaE { get { return medziagae; } set { if (medziagae != value) { medziagae = value; NotifyPropertyChanged("MedziagaE"); } } }
        public string Medz_lubE { get { return medz_lube; } set { if (medz_lube != value) { medz_lube = value; NotifyPropertyChanged("Medz_lubE"); } } }
        public string Medz_dugE { get { return medz_duge; } set { if (medz_duge != value) { medz_duge = value; NotifyPropertyChanged("Medz_dugE"); } } }
        public string Matm_danE { get { return matm_dane; } set { if (matm_dane != value) { matm_dane = value; NotifyPropertyChanged("Matm_danE"); } } }
        public string Matm_lubE { get { return matm_lube; } set { if (matm_lube != value) { matm_lube = value; NotifyPropertyChanged("Matm_lubE"); } } }
        public string Matm_dugE { get { return matm_duge; } set { if (matm_duge != value) { matm_duge = value; NotifyPropertyChanged("Matm_dugE"); } } }
        /// <summary>
        /// ReCalculate never sets AltitudeE, so a non-numeric Altitude is flagged only when IsValid
        /// runs.
        /// </summary>
        public string AltitudeE { get { return altitudee; } set { if (altitudee != value) { altitudee = value; NotifyPropertyChanged("AltitudeE"); } } }
        public string H_pavirsE { get { return h_pavirse; } set { if (h_pavirse != value) { h_pavirse = value; NotifyPropertyChanged("H_pavirsE"); } } }
        public string H_virsusE { get { return h_virsuse; } set { if (h_virsuse != value) { h_virsuse = value; NotifyPropertyChanged("H_virsusE"); } } }
        public string H_apaciaE { get { return h_apaciae; } set { if (h_apaciae != value) { h_apaciae = value; NotifyPropertyChanged("H_apaciaE"); } } }
        public string LipynesE { get { return lipynese; } set { if (lipynese != value) { lipynese = value; NotifyPropertyChanged("LipynesE"); } } }
        public string Yra_vandE { get { return yra_vande; } set { if (yra_vande != value) { yra_vande = value; NotifyPropertyChanged("Yra_vandE"); } } }
        public string Yra_dujuE { get { return yra_dujue; } set { if (yra_dujue != value) { yra_dujue = value; NotifyPropertyChanged("Yra_dujuE"); } } }
        public string Pastaba1E { get { return pastaba1e; } set { if (pastaba1e != value) { pastaba1e = value; NotifyPropertyChanged("Pastaba1E"); } } }
        public string Pastaba2E { get { return pastaba2e; } set { if (pastaba2e != value) { pastaba2e = value; NotifyPropertyChanged("Pastaba2E"); } } }
        public string Pastaba3E { get { return pastaba3e; } set { if (pastaba3e != value) { pastaba3e = value; NotifyPropertyChanged("Pastaba3E"); } } }
        public string Pastaba4E { get { return pastaba4e; } set { if (pastaba4e != value) { pastaba4e = value; NotifyPropertyChanged("Pastaba4E"); } } }
        public string Pastaba5E { get { return pastaba5e; } set { if (pastaba5e != value) { pastaba5e = value; NotifyPropertyChanged("Pastaba5E"); } } }
        public string Pastaba6E { get { return pastaba6e; } set { if (pastaba6e != value) { pastaba6e = value; NotifyPropertyChanged("Pastaba6E"); } } }
        public string Pastaba7E { get { return pastaba7e; } set { if (pastaba7e != value) { pastaba7e = value; NotifyPropertyChanged("Pastaba7E"); } } }
        public string Objektas1E { get { return objektas1e; } set { if (objektas1e != value) { objektas1e = value; NotifyPropertyChanged("Objektas1E"); } } }
        public string Objektas2E { get { return objektas2e; } set { if (objektas2e != value) { objektas2e = value; NotifyPropertyChanged("Objektas2E"); } } }
        public string Objektas3E { get { return objektas3e; } set { if (objektas3e != value) { objektas3e = value; NotifyPropertyChanged("Objektas3E"); } } }
        public string Kv_paz1E { get { return kv_paz1e; } set { if (kv_paz1e != value) { kv_paz1e = value; NotifyPropertyChanged("Kv_paz1E"); } } }
        public string Kv_paz2E { get { return kv_paz2e; } set { if (kv_paz2e != value) { kv_paz2e = value; NotifyPropertyChanged("Kv_paz2E"); } } }
        public string Kv_paz3E { get { return kv_paz3e; } set { if (kv_paz3e != value) { kv_paz3e = value; NotifyPropertyChanged("Kv_paz3E"); } } }
        public string VP1E { get { return vp1e; } set { if (vp1e != value) { vp1e = value; NotifyPropertyChanged("VP1E"); } } }
        public string VP2E { get { return vp2e; } set { if (vp2e != value) { vp2e = value; NotifyPropertyChanged("VP2E"); } } }
        public string VP3E { get { return vp3e; } set { if (vp3e != value) { vp3e = value; NotifyPropertyChanged("VP3E"); } } }
        public string Data1E { get { return data1e; } set { if (data1e != value) { data1e = value; NotifyPropertyChanged("Data1E"); } } }
        public string Data2E { get { return data2e; } set { if (data2e != value) { data2e = value; NotifyPropertyChanged("Data2E"); } } }
        public string Data3E { get { return data3e; } set { if (data3e != value) { data3e = value; NotifyPropertyChanged("Data3E"); } } }
        /// <summary>
        /// Pipe row error texts are set only for row fields present in the layout, since IsValid
        /// walks the keys of m_data.
        /// </summary>
        public string Medz1E { get { return medz1e; } set { if (medz1e != value) { medz1e = value; NotifyPropertyChanged("Medz1E"); } } }
        public string Diam_i1E { get { return diam_i1e; } set { if (diam_i1e != value) { diam_i1e = value; NotifyPropertyChanged("Diam_i1E"); } } }
        public string Diam_v1E { get { return diam_v1e; } set { if (diam_v1e != value) { diam_v1e = value; NotifyPropertyChanged("Diam_v1E"); } } }
        public string H_vv1E { get { return h_vv1e; } set { if (h_vv1e != value) { h_vv1e = value; NotifyPropertyChanged("H_vv1E"); } } }
        public string H_va1E { get { return h_va1e; } set { if (h_va1e != value) { h_va1e = value; NotifyPropertyChanged("H_va1E"); } } }
        public string Medz2E { get { return medz2e; } set { if (medz2e != value) { medz2e = value; NotifyPropertyChanged("Medz2E"); } } }
        public string Diam_i2E { get { return diam_i2e; } set { if (diam_i2e != value) { diam_i2e = value; NotifyPropertyChanged("Diam_i2E"); } } }
        public string Diam_v2E { get { return diam_v2e; } set { if (diam_v2e != value) { diam_v2e = value; NotifyPropertyChanged("Diam_v2E"); } } }
        public string H_vv2E { get { return h_vv2e; } set { if (h_vv2e != value) { h_vv2e = value; NotifyPropertyChanged("H_vv2E"); } } }
        public string H_va2E { get { return h_va2e; } set { if (h_va2e != value) { h_va2e = value; NotifyPropertyChanged("H_va2E"); } } }
        public string Medz3E { get { return medz3e; } set { if (medz3e != value) { medz3e = value; NotifyPropertyChanged("Medz3E"); } } }
        public string Diam_i3E { get { return diam_i3e; } set { if (diam_i3e != value) { diam_i3e = value; NotifyPropertyChanged("Diam_i3E"); } } }
        public string Diam_v3E { get { return diam_v3e; } set { if (diam_v3e != value) { diam_v3e = value; NotifyPropertyChanged("Diam_v3E"); } } }
        public string H_vv3E { get { return h_vv3e; } set { if (h_vv3e != value) { h_vv3e = value; NotifyPropertyChanged("H_vv3E"); } } }
        public string H_va3E { get { return h_va3e; } set { if (h_va3e != value) { h_va3e = value; NotifyPropertyChanged("H_va3E"); } } }
        public string Medz4E { get { return medz4e; } set { if (medz4e != value) { medz4e = value; NotifyPropertyChanged("Medz4E"); } } }
        public string Diam_i4E { get { return diam_i4e; } set { if (diam_i4e != value) { diam_i4e = value; NotifyPropertyChanged("Diam_i4E"); } } }
        public string Diam_v4E { get { return diam_v4e; } set { if (diam_v4e != value) { diam_v4e = value; NotifyPropertyChanged("Diam_v4E"); } } }
        public string H_vv4E { get { return h_vv4e; } set { if (h_vv4e != value) { h_vv4e = value; NotifyPropertyChanged("H_vv4E"); } } }
        public string H_va4E { get { return h_va4e; } set { if (h_va4e != value) { h_va4e = value; NotifyPropertyChanged("H_va4E"); } } }
        public string Medz5E { get { return medz5e; } set { if (medz5e != value) { medz5e = value; NotifyPropertyChanged("Medz5E"); } } }
        public string Diam_i5E { get { return diam_i5e; } set { if (diam_i5e != value) { diam_i5e = value; NotifyPropertyChanged("Diam_i5E"); } } }
        public string Diam_v5E { get { return diam_v5e; } set { if (diam_v5e != value) { diam_v5e = value; NotifyPropertyChanged("Diam_v5E"); } } }
        public string H_vv5E { get { return h_vv5e; } set { if (h_vv5e != value) { h_vv5e = value; NotifyPropertyChanged("H_vv5E"); } } }
        public string H_va5E { get { return h_va5e; } set { if (h_va5e != value) { h_va5e = value; NotifyPropertyChanged("H_va5E"); } } }
        public string Medz6E { get { return medz6e; } set { if (medz6e != value) { medz6e = value; NotifyPropertyChanged("Medz6E"); } } }
        public string Diam_i6E { get { return diam_i6e; } set { if (diam_i6e != value) { diam_i6e = value; NotifyPropertyChanged("Diam_i6E"); } } }
        public string Diam_v6E { get { return diam_v6e; } set { if (diam_v6e != value) { diam_v6e = value; NotifyPropertyChanged("Diam_v6E"); } } }
        public string H_vv6E { get { return h_vv6e; } set { if (h_vv6e != value) { h_vv6e = value; NotifyPropertyChanged("H_vv6E"); } } }
        public string H_va6E { get { return h_va6e; } set { if (h_va6e != value) { h_va6e = value; NotifyPropertyChanged("H_va6E"); } } }
        public string Medz7E { get { return medz7e; } set { if (medz7e != value) { medz7e = value; NotifyPropertyChanged("Medz7E"); } } }
        public string Diam_i7E { get { return diam_i7e; } set { if (diam_i7e != value) { diam_i7e = value; NotifyPropertyChanged("Diam_i7E"); } } }
        public string Diam_v7E { get { return diam_v7e; } set { if (diam_v7e != value) { diam_v7e = value; NotifyPropertyChanged("Diam_v7E"); } } }
        public string H_vv7E { get { return h_vv7e; } set { if (h_vv7e != value) { h_vv7e = value; NotifyPropertyChanged("H_vv7E"); } } }
        public string H_va7E { get { return h_va7e; } set { if (h_va7e != value) { h_va7e = value; NotifyPropertyChanged("H_va7E"); } } }
        public string Medz8E { get { return medz8e; } set { if (medz8e != value) { medz8e = value; NotifyPropertyChanged("Medz8E"); } } }
        public string Diam_i8E { get { return diam_i8e; } set { if (diam_i8e != value) { diam_i8e = value; NotifyPropertyChanged("Diam_i8E"); } } }
        public string Diam_v8E { get { return diam_v8e; } set { if (diam_v8e != value) { diam_v8e = value; NotifyPropertyChanged("Diam_v8E"); } } }
        public string H_vv8E { get { return h_vv8e; } set { if (h_vv8e != value) { h_vv8e = value; NotifyPropertyChanged("H_vv8E"); } } }
        public string H_va8E { get { return h_va8e; } set { if (h_va8e != value) { h_va8e = value; NotifyPropertyChanged("H_va8E"); } } }
        public string Medz9E { get { return medz9e; } set { if (medz9e != value) { medz9e = value; NotifyPropertyChanged("Medz9E"); } } }
        public string Diam_i9E { get { return diam_i9e; } set { if (diam_i9e != value) { diam_i9e = value; NotifyPropertyChanged("Diam_i9E"); } } }
        public string Diam_v9E { get { return diam_v9e; } set { if (diam_v9e != value) { diam_v9e = value; NotifyPropertyChanged("Diam_v9E"); } } }
        public string H_vv9E { get { return h_vv9e; } set { if (h_vv9e != value) { h_vv9e = value; NotifyPropertyChanged("H_vv9E"); } } }
        public string H_va9E { get { return h_va9e; } set { if (h_va9e != value) { h_va9e = value; NotifyPropertyChanged("H_va9E"); } } }
        public string Medz10E { get { return medz10e; } set { if (medz10e != value) { medz10e = value; NotifyPropertyChanged("Medz10E"); } } }
        public string Diam_i10E { get { return diam_i10e; } set { if (diam_i10e != value) { diam_i10e = value; NotifyPropertyChanged("Diam_i10E"); } } }
        public string Diam_v10E { get { return diam_v10e; } set { if (diam_v10e != value) { diam_v10e = value; NotifyPropertyChanged("Diam_v10E"); } } }
        public string H_vv10E { get { return h_vv10e; } set { if (h_vv10e != value) { h_vv10e = value; NotifyPropertyChanged("H_vv10E"); } } }
        public string H_va10E { get { return h_va10e; } set { if (h_va10e != value) { h_va10e = value; NotifyPropertyChanged("H_va10E"); } } }
        public string Medz11E { get { return medz11e; } set { if (medz11e != value) { medz11e = value; NotifyPropertyChanged("Medz11E"); } } }
        public string Diam_i11E { get { return diam_i11e; } set { if (diam_i11e != value) { diam_i11e = value; NotifyPropertyChanged("Diam_i11E"); } } }
        public string Diam_v11E { get { return diam_v11e; } set { if (diam_v11e != value) { diam_v11e = value; NotifyPropertyChanged("Diam_v11E"); } } }
        public string H_vv11E { get { return h_vv11e; } set { if (h_vv11e != value) { h_vv11e = value; NotifyPropertyChanged("H_vv11E"); } } }
        public string H_va11E { get { return h_va11e; } set { if (h_va11e != value) { h_va11e = value; NotifyPropertyChanged("H_va11E"); } } }
        public string Medz12E { get { return medz12e; } set { if (medz12e != value) { medz12e = value; NotifyPropertyChanged("Medz12E"); } } }
        public string Diam_i12E { get { return diam_i12e; } set { if (diam_i12e != value) { diam_i12e = value; NotifyPropertyChanged("Diam_i12E"); } } }
        public string Diam_v12E { get { return diam_v12e; } set { if (diam_v12e != value) { diam_v12e = value; NotifyPropertyChanged("Diam_v12E"); } } }
        public string H_vv12E { get { return h_vv12e; } set { if (h_vv12e != value) { h_vv12e = value; NotifyPropertyChanged("H_vv12E"); } } }
        public string H_va12E { get { return h_va12e; } set { if (h_va12e != value) { h_va12e = value; NotifyPropertyChanged("H_va12E"); } } }
        public string S_zemE { get { return s_zeme; } set { if (s_zeme != value) { s_zeme = value; NotifyPropertyChanged("S_zemE"); } } }
        public string S_lubE { get { return s_lube; } set { if (s_lube != value) { s_lube = value; NotifyPropertyChanged("S_lubE"); } } }
        public string S_dugE { get { return s_duge; } set { if (s_duge != value) { s_duge = value; NotifyPropertyChanged("S_dugE"); } } }
        public string S_vv1E { get { return s_vv1e; } set { if (s_vv1e != value) { s_vv1e = value; NotifyPropertyChanged("S_vv1E"); } } }
        public string S_vv2E { get { return s_vv2e; } set { if (s_vv2e != value) { s_vv2e = value; NotifyPropertyChanged("S_vv2E"); } } }
        public string S_vv3E { get { return s_vv3e; } set { if (s_vv3e != value) { s_vv3e = value; NotifyPropertyChanged("S_vv3E"); } } }
        public string S_vv4E { get { return s_vv4e; } set { if (s_vv4e != value) { s_vv4e = value; NotifyPropertyChanged("S_vv4E"); } } }
        public string S_vv5E { get { return s_vv5e; } set { if (s_vv5e != value) { s_vv5e = value; NotifyPropertyChanged("S_vv5E"); } } }
        public string S_vv6E { get { return s_vv6e; } set { if (s_vv6e != value) { s_vv6e = value; NotifyPropertyChanged("S_vv6E"); } } }
        public string S_vv7E { get { return s_vv7e; } set { if (s_vv7e != value) { s_vv7e = value; NotifyPropertyChanged("S_vv7E"); } } }
        public string S_vv8E { get { return s_vv8e; } set { if (s_vv8e != value) { s_vv8e = value; NotifyPropertyChanged("S_vv8E"); } } }
        public string S_vv9E { get { return s_vv9e; } set { if (s_vv9e != value) { s_vv9e = value; NotifyPropertyChanged("S_vv9E"); } } }
        public string S_vv10E { get { return s_vv10e; } set { if (s_vv10e != value) { s_vv10e = value; NotifyPropertyChanged("S_vv10E"); } } }
        public string S_vv11E { get { return s_vv11e; } set { if (s_vv11e != value) { s_vv11e = value; NotifyPropertyChanged("S_vv11E"); } } }
        public string S_vv12E { get { return s_vv12e; } set { if (s_vv12e != value) { s_vv12e = value; NotifyPropertyChanged("S_vv12E"); } } }
        public string S_va1E { get { return s_va1e; } set { if (s_va1e != value) { s_va1e = value; NotifyPropertyChanged("S_va1E"); } } }
        public string S_va2E { get { return s_va2e; } set { if (s_va2e != value) { s_va2e = value; NotifyPropertyChanged("S_va2E"); } } }
        public string S_va3E { get { return s_va3e; } set { if (s_va3e != value) { s_va3e = value; NotifyPropertyChanged("S_va3E"); } } }
        public string S_va4E { get { return s_va4e; } set { if (s_va4e != value) { s_va4e = value; NotifyPropertyChanged("S_va4E"); } } }
        public string S_va5E { get { return s_va5e; } set { if (s_va5e != value) { s_va5e = value; NotifyPropertyChanged("S_va5E"); } } }
        public string S_va6E { get { return s_va6e; } set { if (s_va6e != value) { s_va6e = value; NotifyPropertyChanged("S_va6E"); } } }
        public string S_va7E { get { return s_va7e; } set { if (s_va7e != value) { s_va7e = value; NotifyPropertyChanged("S_va7E"); } } }
        public string S_va8E { get { return s_va8e; } set { if (s_va8e != value) { s_va8e = value; NotifyPropertyChanged("S_va8E"); } } }
        public string S_va9E { get { return s_va9e; } set { if (s_va9e != value) { s_va9e = value; NotifyPropertyChanged("S_va9E"); } } }
        public string S_va10E { get { return s_va10e; } set { if (s_va10e != value) { s_va10e = value; NotifyPropertyChanged("S_va10E"); } } }
        public string S_va11E { get { return s_va11e; } set { if (s_va11e != value) { s_va11e = value; NotifyPropertyChanged("S_va11E"); } } }
        public string S_va12E { get { return s_va12e; } set { if (s_va12e != value) { s_va12e = value; NotifyPropertyChanged("S_va12E"); } } }

        /// <summary>
        /// Like every E property, these four are filled only by IsValid.
        /// </summary>
        public string KODASE { get { return kodase; } set { if (kodase != value) { kodase = value; NotifyPropertyChanged("KODASE"); } } }
        public string KorteleE { get { return kortelee; } set { if (kortelee != value) { kortelee = value; NotifyPropertyChanged("KorteleE"); } } }
        public string PaskirtisE { get { return paskirtise; } set { if (paskirtise != value) { paskirtise = value; NotifyPropertyChanged("PaskirtisE"); } } }
        public string BusenaE { get { return busenae; } set { if (busenae != value) { busenae = value; NotifyPropertyChanged("BusenaE"); } } }


        /// <summary>
        /// Raised by every setter on an actual change, including changes made through reflection in
        /// the constructor and the calculation methods, since SetValue runs the setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event for the property.
        /// </summary>
        /// <param name="propName">Name of the changed property.</param>
        public void NotifyPropertyChanged(String propName)
        {
            // With no subscriber the event field is null and nothing is raised; the sender is
            // always this card.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }


        #endregion


    }
}
