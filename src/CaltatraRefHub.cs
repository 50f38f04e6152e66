/*
 * Helpers for elements linked to reference points. Some methods read start and end offsets from
 * parameters and move the matching endpoint of a straight location line. Others store and read a
 * semicolon-separated list of reference-point ids in a parameter. GetPointToOffsetZ lifts a
 * reference point's position by its host's "Offset Z" value, evaluating that value as a formula
 * when it can.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Quavevia.Proc;

namespace Quavevia.Revit.DB
{
	public static class CaltatraRefHub
	{
		public static double GetStartOffset(Element el)
		{ 
			var param = el.LookupParameter("OffsetStart"); //адресное имя
			double offset = 0;
			// A missing parameter yields 0, so callers get no offset instead of an error.
			if(param!=null)
				offset = param.AsDouble();
			return offset;
		}
		
		public static double GetEndOffset(Element el)
		{ 
			var param = el.LookupParameter("OffsetEnd"); //адресное имя
			double offset = 0;
			if(param!=null)
				offset = param.AsDouble();
			return offset;
		}
		
		public static void SetStartOffset(LocationCurve lcurve, double offset)
		{
			var crv = lcurve.Curve;
			// Only straight lines are offset; arcs and other curves keep their current location.
			if(crv is Line)
				lcurve.Curve = CaltatraCurve.Offset(CaltatraCurve.ToLine(crv), XYZType.StartPoint, offset); 
		}
		
		public static void SetEndOffset(LocationCurve lcurve, double offset)
		{ 
			var crv = lcurve.Curve;
			if(crv is Line)
				lcurve.Curve = CaltatraCurve.Offset(CaltatraCurve.ToLine(crv), XYZType.EndPoint, offset); 
		}
        public static List<ReferencePoint> GetRefPointHub(this Element el)
        {
	        var strs_ids = CaltatraParameter.GetAsValueString(el.LookupParameter("McCm_HostUniqueId"),"").Split(new[]{';'}).ToList();
	        var lst_McEls = new List<McElement>();
	        foreach (var str in strs_ids)
	        {
		        lst_McEls.Add(CaltatraElement.ToMc(str));
	        }
	        // Entries that do not resolve to a valid element, or that resolve to something other
	        // than a reference point, are dropped here.
	        return lst_McEls.Where(x => CaltatraElement.IsValid(x)).Where(x => x.Element is ReferencePoint).Select(x => x.Element as ReferencePoint).ToList();
        }

		public static void SetHubId(this Element el, List<ReferencePoint> lst_refpointhub)
		{
			var reshared = CaltatraHub.CreateHostUniqueId(false);
			// Grouping by Id keeps the first of each duplicate, so points with ids 5, 7, 5 are
			// written as "5;7".
			var newRhs = lst_refpointhub.GroupBy(x => x.Id).Select(x => x.First()).ToList();
			el.get_Parameter(reshared).Set(string.Join(";",newRhs.Select(x => x.Id)));
		}
		public static void SetHubId(this Element el, ReferencePoint refpoint)
		{
			el.SetHubId(new List<ReferencePoint>() { refpoint });
		}

		public static XYZ GetPointToOffsetZ(ReferencePoint refpoint)
		{
			var host = CaltatraElement.Host(refpoint);
			double OffsetZ = 0;
			var param = host.LookupParameter("Offset Z");
			
			if (param != null)
			{
				// The parameter is wrapped so its value can be evaluated through Calculate, for
				// example as an expression.
				var sp = new SmartParameter(CaltatraElement.ToMc(CaltatraElement.Host(refpoint)), param);
				if (sp.IsValid)
				{
					var cm = new Calculate(sp);
					try
					{
						// A successful parse is also written back, so the parameter then holds the
						// evaluated number. A parse failure falls back to the stored double.
						OffsetZ = double.Parse(McString.ToWin(cm.Value));
						param.Set(OffsetZ);
					}
					catch
					{
						OffsetZ = param.AsDouble();
					}
				}
				else
				{
					if (param != null) OffsetZ = param.AsDouble();
				}

				// Only Z changes. Without an "Offset Z" parameter, the point is returned as it is.
				return CaltatraTransform.TransformZ(CaltatraReference.Point(refpoint), ZType.Add, OffsetZ);
			}
			return CaltatraReference.Point(refpoint);
		}
		
	}
}
