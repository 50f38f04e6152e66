using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public static class McPhase
    {
        /// <summary>
        /// Номер нового объекта
        /// </summary>
        /// <param name="phase">Объект IPhase</param>
        /// <returns>Номер нового объекта</returns>
        public static int PhaseNumber(this Autodesk.Revit.DB.Phase phase)
        {
            // phase может быть null
            if (phase != null)
                return phase.get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER).AsInteger();
            else
                return -1;
        }


        /// <summary>
        /// Номер сноса объекта
        /// </summary>
        /// <param name="PhaseId">Id стадии</param>
        /// <param name="doc">Документ</param>
        /// <returns>Номер сноса объекта</returns>
        public static int PhaseDemolishedNumber(ElementId PhaseId, Document doc)
        {
            if (PhaseId != ElementId.InvalidElementId)
            {
                var phase = doc.GetElement(PhaseId) as Autodesk.Revit.DB.Phase;
                if (phase != null)
                    return phase.get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER).AsInteger();
            }
            return 10000;
        }

        /// <summary>
        /// Номер нового объекта
        /// </summary>
        /// <param name="PhaseId">Id стадии</param>
        /// <param name="doc">Документ</param>
        /// <returns>Номер нового объекта</returns>
        public static int PhaseNumber(ElementId PhaseId, Document doc)
        {
            if (PhaseId != ElementId.InvalidElementId)
            {
                var phase = doc.GetElement(PhaseId) as Autodesk.Revit.DB.Phase;
                if (phase != null)
                    return phase.get_Parameter(BuiltInParameter.PHASE_SEQUENCE_NUMBER).AsInteger();
            }
            return -1;
        }
    }

}
