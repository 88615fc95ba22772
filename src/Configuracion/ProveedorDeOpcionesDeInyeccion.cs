using System;
using System.Collections.Generic;

namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Holds at most one options object per type, keyed by the exact type argument.
    /// </summary>
    public class ProveedorDeOpcionesDeInyeccion
    {
        /// <summary>
        /// Diccionario de opciones indexado por su tipo
        /// </summary>
        private Dictionary<Type, IOpcionesDeInyeccion> opciones = new Dictionary<Type, IOpcionesDeInyeccion>();

        /// <summary>
        /// Dame el valor de las opciones
        /// </summary>
        /// <typeparam name="T">Tipo de las opciones</typeparam>
        /// <returns>Opciones que están asignadas o nulo</returns>
        public T Dame<T>()
            where T : class, IOpcionesDeInyeccion
        {
            // Returns null both when nothing is stored for the type and when the stored object is
            // not a T.
            if (opciones.TryGetValue(typeof(T), out var valor)) return valor as T;
            else return default;
        }

        /// <summary>
        /// Asigna unas opciones nuevas
        /// </summary>
        /// <typeparam name="T">Tipo de las opciones</typeparam>
        public void Asigna<T>(T p_opciones)
            where T : class, IOpcionesDeInyeccion
        {
            // Assigning the same type again replaces the previous object. A null is stored and
            // later returned as null.
            opciones[typeof(T)] = p_opciones;
        }
    }
}
