using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace framework_business
{
    /// <summary>
    /// The typed objects that xData reads (one entity instance per row). It is an ArrayList, so
    /// callers keep it as one, loop over it with a typed loop variable or cast its items; it also
    /// converts to the typed lists that callers assign or cast it to, and offers ConvertAll.
    /// </summary>
    [Serializable]
    public class TypedList : ArrayList
    {
        public TypedList()
        {
        }

        public TypedList(ICollection items) : base(items)
        {
        }

        /// <summary>
        /// converts every item with the converter into a typed list
        /// </summary>
        public List<TOutput> ConvertAll<TOutput>(Converter<object, TOutput> converter)
        {
            List<TOutput> list = new List<TOutput>(Count);
            foreach (object item in this)
                list.Add(converter(item));
            return list;
        }

        /// <summary>
        /// the items as a typed list
        /// </summary>
        public List<T> ToList<T>()
        {
            return this.Cast<T>().ToList();
        }

        public static implicit operator List<oSurface>(TypedList list) { return list == null ? null : list.ToList<oSurface>(); }
        public static implicit operator List<oSurfaceField>(TypedList list) { return list == null ? null : list.ToList<oSurfaceField>(); }
        public static implicit operator List<oSurfaceItem>(TypedList list) { return list == null ? null : list.ToList<oSurfaceItem>(); }
        public static implicit operator List<oSurfaceFieldData>(TypedList list) { return list == null ? null : list.ToList<oSurfaceFieldData>(); }
        public static implicit operator List<oSurfaceLookup>(TypedList list) { return list == null ? null : list.ToList<oSurfaceLookup>(); }
        public static implicit operator List<oSurfaceGridOptions>(TypedList list) { return list == null ? null : list.ToList<oSurfaceGridOptions>(); }
        public static implicit operator List<oMedicalPatientVisitLog>(TypedList list) { return list == null ? null : list.ToList<oMedicalPatientVisitLog>(); }
    }
}
