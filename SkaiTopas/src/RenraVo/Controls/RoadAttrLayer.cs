namespace RenraVo.Controls
{
    public static class RoadAttrLayer
    {
        /// <summary>
        /// Bendrųjų duomenų laukai: reikšmė yra lauko vieta bendrųjų duomenų sąraše
        /// (RoadCommonDataDialog Field1..Field13).
        /// </summary>
        public enum Layer
        {
            KelioNr,
            Sutartis,
            ProjNr,
            Matavo,
            Mat_data,
            Ireng_Data,
            Remdata,
            Verte,
            DuomSalt,
            Atlik_data,
            Prid_data,
            Gar_data,
            Rangovas
        }
    }
}
