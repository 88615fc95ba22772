using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Opciones de configuración de inyecciones
    /// </summary>
    public class OpcionesDeInyecciones : IOpcionesDeInyeccion, IOpcionesConfigurables<OpcionesDeInyecciones.IConfiguracion>
    {
        /// <summary>
        /// Explicit implementation exposing the live list, so the interface's default methods edit
        /// the entries that Configura runs.
        /// </summary>
        IList<IConfiguracion> IOpcionesConfigurables<IConfiguracion>.Configuraciones => configuraciones;

        /// <summary>
        /// Usa una función de configuración
        /// </summary>
        /// <param name="p_configuracion">Configuración a realizar sobre los servicios</param>
        public void Usa(Action<IServiceCollection> p_configuracion)
        {
            // Each call appends a new entry, so the same action added twice runs twice on the
            // collection.
            configuraciones.Add(new Configuracion(p_configuracion));
        }

        /// <summary>
        /// Configuración habitual
        /// </summary>
        private IList<IConfiguracion> configuraciones = new List<IConfiguracion>();

        /// <summary>
        /// Configura las configuraciones indicadas
        /// </summary>
        /// <param name="p_servicios">Servicios donde realizar la configuración</param>
        internal void Configura(IServiceCollection p_servicios)
        {
            // Actions run in the order added, so later ones see registrations made by earlier
            // ones. An exception stops the rest.
            foreach (var configuracion in configuraciones) configuracion.Configura(p_servicios);
        }

        /// <summary>
        /// Configuración estándar de las inyecciones
        /// </summary>
        private class Configuracion : IConfiguracion
        {
            /// <summary>
            /// Configuración a realizar
            /// </summary>
            private readonly Action<IServiceCollection> configuracion;
            public Configuracion(Action<IServiceCollection> p_configuracion)
            {
                configuracion = p_configuracion;
            }
            public void Configura(IServiceCollection p_servicios)
            {
                // A null action is only noticed here, not when it was added.
                configuracion(p_servicios);
            }
        }

        /// <summary>
        /// Interface que reconoce las opciones de configuración
        /// </summary>
        public interface IConfiguracion
        {
            /// <summary>
            /// Configura el contenedor de servicios
            /// </summary>
            /// <param name="p_servicios">Servicios donde realizar la configuración</param>
            void Configura(IServiceCollection p_servicios);
        }
    }
}
