using Microsoft.AspNetCore.Builder;
using System;
using System.Collections.Generic;

namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Opciones de configuración de configuraciones
    /// </summary>
    public class OpcionesDeConfiguraciones : IOpcionesDeConfiguracion, IOpcionesConfigurables<OpcionesDeConfiguraciones.IConfiguracion>
    {
        /// <summary>
        /// Explicit implementation exposing the live list, so the interface's default methods edit
        /// the same entries that Configura runs.
        /// </summary>
        IList<IConfiguracion> IOpcionesConfigurables<IConfiguracion>.Configuraciones => configuraciones;

        /// <summary>
        /// Incluye una configuración
        /// </summary>
        /// <param name="p_configuracion">Configuración a incluir</param>
        public void Incluye(Action<IApplicationBuilder> p_configuracion)
        {
            // Each call appends a new entry, so the same action added twice runs twice.
            configuraciones.Add(new Configuracion(p_configuracion));
        }

        /// <summary>
        /// Configuración habitual
        /// </summary>
        private IList<IConfiguracion> configuraciones = new List<IConfiguracion>();

        /// <summary>
        /// Configura las configuraciones indicadas
        /// </summary>
        /// <param name="p_aplicacion">Aplicación donde realizar la configuración</param>
        internal void Configura(IApplicationBuilder p_aplicacion)
        {
            // Entries run in inclusion order, which sets the order in which middleware is added to
            // the pipeline. An exception stops the remaining entries.
            foreach (var configuracion in configuraciones) configuracion.Configura(p_aplicacion);
        }

        /// <summary>
        /// Configuración estándar de las configuraciones
        /// </summary>
        private class Configuracion : IConfiguracion
        {
            /// <summary>
            /// Configuración a realizar
            /// </summary>
            private readonly Action<IApplicationBuilder> configuracion;
            public Configuracion(Action<IApplicationBuilder> p_configuracion)
            {
                configuracion = p_configuracion;
            }
            public void Configura(IApplicationBuilder p_aplicacion)
            {
                // A null action is only noticed here, when configuring, not when it was included.
                configuracion(p_aplicacion);
            }
        }

        /// <summary>
        /// Interface que reconoce las opciones de configuración
        /// </summary>
        public interface IConfiguracion
        {
            /// <summary>
            /// Configura la aplicación
            /// </summary>
            /// <param name="p_aplicacion">Aplicación donde realizar la configuración</param>
            void Configura(IApplicationBuilder p_aplicacion);
        }
    }
}
