using System.Collections.Generic;
using System.Linq;

namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Métodos configurables para las opciones de configuración
    /// </summary>
    /// <typeparam name="T">Tipo de las configuraciones</typeparam>
    public interface IOpcionesConfigurables<T>
    {
        /// <summary>
        /// Colección de configuraciones iniciales
        /// </summary>
        IList<T> Configuraciones { get; }
        
        #region Métodos para configuraciones

        /// <summary>
        /// Incluye una configuración
        /// </summary>
        /// <param name="p_configuracion">Configuración a incluir</param>
        public void IncluyeConfiguracion(T p_configuracion)
        {
            // Duplicates are not checked: every call appends a new entry and the order of addition
            // is kept.
            Configuraciones.Add(p_configuracion);
        }

        /// <summary>
        /// Quita configuraciones del tipo indicado
        /// </summary>
        /// <typeparam name="TImplementacion">Tipo de la implementación del servicio</typeparam>
        public void QuitaConfiguraciones<TImplementacion>()
        {
            // ToList copies the matches first, because removing from a List<T> while the lazy
            // Where still enumerates it throws InvalidOperationException. Null entries never match
            // "is".
            var elementos = Configuraciones.Where(c => c is TImplementacion).ToList();
            foreach (var elemento in elementos) Configuraciones.Remove(elemento);
        }

        /// <summary>
        /// Quita configuraciones del tipo indicado
        /// </summary>
        /// <param name="p_tipo">Tipo de la implementación del servicio</param>
        public void QuitaConfiguraciones(System.Type p_tipo)
        {
            // IsAssignableTo also matches subclasses and implemented interfaces of p_tipo, so
            // passing a base type removes every derived entry too.
            var elementos = Configuraciones.Where(c => c.GetType().IsAssignableTo(p_tipo)).ToList();
            foreach (var elemento in elementos) Configuraciones.Remove(elemento);
        }
        #endregion
    }
}
