using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Opciones de configuración de la inyección
    /// </summary>
    public partial class OpcionesDeInyeccionDeOpciones : IOpcionesDeInyeccion, IOpcionesConfigurables<OpcionesDeInyeccionDeOpciones.IConfiguracion>
    {
        /// <summary>
        /// Explicit implementation exposing the live list, so the interface's default methods
        /// change what Configura and CargaOpciones see.
        /// </summary>
        IList<IConfiguracion> IOpcionesConfigurables<IConfiguracion>.Configuraciones => configuraciones;

        #region Métodos para configuraciones
        /// <summary>
        /// Quita las configuraciones del tipo
        /// </summary>
        /// <typeparam name="T">Tipo a quitar</typeparam>
        public void Quita<T>()
            where T : class
        {
            // Matches both entry kinds declared for T. Incluye calls this first, so there is at
            // most one entry per options type and the last Incluye wins.
            var elementos = configuraciones.Where(c => c is IConfiguracion<T>).ToList();
            // Iterates the ToList copy, because removing from a List<T> while enumerating it
            // throws.
            foreach (var elemento in elementos) configuraciones.Remove(elemento);
        }

        /// <summary>
        /// Incluye el uso de unas opciones
        /// </summary>
        /// <typeparam name="T">Tipo de las opciones</typeparam>
        /// <param name="p_configuracion">Obtiene la sección de la aplicación donde están los valores</param>
        public void Incluye<T>(Func<IConfiguration, IConfiguration> p_configuracion)
            where T : class
        {
            // Quitamos la configuración que hubiera para el mismo tipo
            this.Quita<T>();

            // Configuramos un configurador estándar
            configuraciones.Add(new ConfiguracionEstandar<T>(p_configuracion));
        }

        /// <summary>
        /// Incluye el uso de unas opciones
        /// </summary>
        /// <typeparam name="T">Tipo de las opciones</typeparam>
        /// <param name="p_configuracion">Configuración de las opciones</param>
        public void Incluye<T>(Action<T> p_configuracion)
            where T : class
        {
            // Quitamos la configuración que hubiera para el mismo tipo
            this.Quita<T>();

            // Configuramos un configurador a medida
            configuraciones.Add(
                new ConfiguracionAMedida<T>(
                    p_configuracion
                )
            );
        }
        #endregion

        /// <summary>
        /// Configuración habitual
        /// </summary>
        private IList<IConfiguracion> configuraciones = new List<IConfiguracion>();

        /// <summary>
        /// Configura las configuraciones indicadas
        /// </summary>
        /// <param name="p_servicios">Servicios donde realizar la configuración</param>
        /// <param name="p_configuracion">Configuración de la aplicación</param>
        internal void Configura(IServiceCollection p_servicios, IConfiguration p_configuracion)
        {
            // Each entry registers its options type with the collection, in inclusion order.
            foreach (var configuracion in configuraciones) configuracion.Configura(p_servicios, p_configuracion);
        }

        /// <summary>
        /// Carga las opciones con los valores indicados en las opciones
        /// </summary>
        /// <typeparam name="T">Tipo de la opción</typeparam>
        /// <param name="p_opciones">Opciones a cargar</param>
        /// <param name="p_configuracion">Configuarción de la aplicación</param>
        public void CargaOpciones<T>(ref T p_opciones, IConfiguration p_configuracion)
            where T : class
        {
            // Only the first match is used, and Incluye keeps at most one per T. With no match,
            // p_opciones is left exactly as passed.
            var opciones = configuraciones.FirstOrDefault(c => c is IConfiguracion<T>);
            if (opciones != null)
            {
                if (opciones is ConfiguracionEstandar<T> estandar)
                {
                    // Bind fills the given instance's properties from the section chosen by the
                    // function. For example, c => c.GetSection(nombre) is applied to the root
                    // configuration.
                    estandar.configuracion(p_configuracion).Bind(p_opciones);
                }
                else if (opciones is ConfiguracionAMedida<T> aMedida)
                {
                    // The action edits the instance in place; p_configuracion is not used on this
                    // path.
                    aMedida.configuracion(p_opciones);
                }
            }
        }

        /// <summary>
        /// Configuración de inyección de las opciones a partir de una sección de la configuración
        /// </summary>
        private class ConfiguracionEstandar<T> : IConfiguracion<T>, IConfiguracion where T : class
        {
            /// <summary>
            /// Configuración a realizar
            /// </summary>
            internal readonly Func<IConfiguration, IConfiguration> configuracion;

            public ConfiguracionEstandar(Func<IConfiguration, IConfiguration> p_configuracion)
            {
                configuracion = p_configuracion;
            }

            public void Configura(IServiceCollection p_servicios, IConfiguration p_configuracion)
            {
                // The section function runs now, at registration, against the configuration passed
                // to Configura. The options pattern later binds T from that section.
                p_servicios.Configure<T>(configuracion(p_configuracion));
            }
        }

        /// <summary>
        /// Configuración de inyección de las opciones mediante una acción a medida
        /// </summary>
        private class ConfiguracionAMedida<T> : IConfiguracion<T>, IConfiguracion where T : class
        {
            /// <summary>
            /// Configuración a realizar
            /// </summary>
            internal readonly Action<T> configuracion;

            public ConfiguracionAMedida(Action<T> p_configuracion)
            {
                configuracion = p_configuracion;
            }

            public void Configura(IServiceCollection p_servicios, IConfiguration p_configuracion)
            {
                // The configuration is ignored. The action runs when the options value for T is
                // built.
                p_servicios.Configure(configuracion);
            }
        }

        /// <summary>
        /// Estructura de configuración de opciones
        /// </summary>
        private interface IConfiguracion
        {
            /// <summary>
            /// Realiza la configuración de las opciones
            /// </summary>
            /// <param name="p_servicios">Servicios donde realizar la configuración</param>
            /// <param name="p_configuracion">Configuración de la aplicación</param>
            void Configura(IServiceCollection p_servicios, IConfiguration p_configuracion);
        }
    }
}
