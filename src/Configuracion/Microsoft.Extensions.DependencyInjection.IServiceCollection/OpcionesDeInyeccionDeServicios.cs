using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Opciones de configuración de la inyección de servicios
    /// </summary>
    public class OpcionesDeInyeccionDeServicios : IOpcionesDeInyeccion, IOpcionesConfigurables<OpcionesDeInyeccionDeServicios.IConfiguracion>
    {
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

            /// <summary>
            /// Tipo del elemento
            /// </summary>
            Type Tipo { get; }
        }

        /// <summary>
        /// Explicit implementation over the live list. The interface's QuitaConfiguraciones(Type)
        /// tests the entry objects' own classes, which are private here, while Quita compares the
        /// registered service type.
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
            Quita(typeof(T));
        }

        /// <summary>
        /// Quita las configuraciones del tipo
        /// </summary>
        /// <param name="p_tipo">Tipo a quitar</param>
        public void Quita(Type p_tipo)
        {
            // Exact equality on the service type: entries for derived types, or for the same
            // implementation under another service type, stay. ToList copies first because
            // removing while enumerating a List<T> throws.
            var elementos = configuraciones.Where(c => c.Tipo.Equals(p_tipo)).ToList();
            foreach (var elemento in elementos) configuraciones.Remove(elemento);
        }

        /// <summary>
        /// Incluye una implementación del tipo
        /// </summary>
        /// <typeparam name="T">Categoría del tipo</typeparam>
        public void IncluyeTransient<T>()
            where T : class
        {
            // T is registered as its own implementation, so the container constructs T itself.
            IncluyeTransient<T, T>();
        }

        /// <summary>
        /// Incluye una implementación del tipo
        /// </summary>
        /// <typeparam name="T">Categoría del tipo</typeparam>
        public void IncluyeScoped<T>()
            where T : class
        {
            IncluyeScoped<T, T>();
        }

        /// <summary>
        /// Incluye una implementación del tipo
        /// </summary>
        /// <typeparam name="T">Categoría del tipo</typeparam>
        public void IncluyeSingleton<T>()
                    where T : class
        {
            IncluyeSingleton<T, T>();
        }

        /// <summary>
        /// Incluye una implementación del tipo
        /// </summary>
        /// <typeparam name="T">Categoría del tipo</typeparam>
        /// <typeparam name="I">Tipo a incluir</typeparam>
        public void IncluyeTransient<T, I>()
            where T : class
            where I : class, T
        {
            Incluye<T, I>(ServiceLifetime.Transient);
        }

        /// <summary>
        /// Incluye una implementación del tipo
        /// </summary>
        /// <typeparam name="T">Categoría del tipo</typeparam>
        /// <typeparam name="I">Tipo a incluir</typeparam>
        public void IncluyeScoped<T, I>()
            where T : class
            where I : class, T
        {
            Incluye<T, I>(ServiceLifetime.Scoped);
        }

        /// <summary>
        /// Incluye una implementación del tipo
        /// </summary>
        /// <typeparam name="T">Categoría del tipo</typeparam>
        /// <typeparam name="I">Tipo a incluir</typeparam>
        public void IncluyeSingleton<T, I>()
            where T : class
            where I : class, T
        {
            Incluye<T, I>(ServiceLifetime.Singleton);
        }

        /// <summary>
        /// Incluye una implementación del tipo
        /// </summary>
        /// <typeparam name="T">Categoría del tipo</typeparam>
        /// <typeparam name="I">Tipo a incluir</typeparam>
        private void Incluye<T, I>(ServiceLifetime p_ambito)
            where T : class
            where I : class, T
        {
            // The constraint I : T guarantees the implementation is assignable to the service
            // type. The Type-based overload is only reached from here.
            Incluye(typeof(T), typeof(I), p_ambito);
        }

        /// <summary>
        /// Incluye una implementación del tipo
        /// </summary>
        /// <param name="p_tipo">Categoría del tipo</param>
        /// <param name="p_implementacion">Tipo a incluir</param>
        /// <param name="p_ambito">Ámbito del tipo</param>
        private void Incluye(Type p_tipo, Type p_implementacion, ServiceLifetime p_ambito)
        {
            // Appends without replacing earlier entries for the same type; call Quita first to
            // replace one. The container resolves the last registration for a single T and all of
            // them for IEnumerable<T>.
            configuraciones.Add(
                new ConfiguracionEstandar(
                    p_tipo,
                    p_implementacion,
                    p_ambito
                )
            );
        }
        /// <summary>
        /// Incluye una configuración a medida para el servicio
        /// </summary>
        /// <typeparam name="T">Categoría del tipo</typeparam>
        /// <param name="p_configuracion">Configuración del servicio</param>
        public void IncluyeTransient<T>(Func<IServiceProvider, T> p_configuracion)
            where T : class
        {
            // The container runs the factory on each resolution for Transient, once per scope for
            // Scoped, and once in total for Singleton.
            Incluye<T>(ServiceLifetime.Transient, p_configuracion);
        }

        /// <summary>
        /// Incluye una configuración a medida para el servicio
        /// </summary>
        /// <typeparam name="T">Categoría del tipo</typeparam>
        /// <param name="p_configuracion">Configuración del servicio</param>
        public void IncluyeScoped<T>(Func<IServiceProvider, T> p_configuracion)
            where T : class
        {
            Incluye<T>(ServiceLifetime.Scoped, p_configuracion);
        }

        /// <summary>
        /// Incluye una configuración a medida para el servicio
        /// </summary>
        /// <typeparam name="T">Categoría del tipo</typeparam>
        /// <param name="p_configuracion">Configuración del servicio</param>
        public void IncluyeSingleton<T>(Func<IServiceProvider, T> p_configuracion)
            where T : class
        {
            Incluye<T>(ServiceLifetime.Singleton, p_configuracion);
        }

        /// <summary>
        /// Incluye una configuración a medida para el servicio
        /// </summary>
        /// <typeparam name="T">Categoría del tipo</typeparam>
        /// <param name="p_configuracion">Configuración del servicio</param>
        private void Incluye<T>(ServiceLifetime p_ambito, Func<IServiceProvider, T> p_configuracion)
            where T : class
        {
            // A Func<IServiceProvider, T> converts to Func<IServiceProvider, object> because T is
            // a class and Func is covariant in its result.
            Incluye(typeof(T), p_ambito, p_configuracion);
        }

        /// <summary>
        /// Incluye una configuración a medida para el servicio
        /// </summary>
        /// <param name="p_tipo">Categoría del tipo</param>
        /// <param name="p_ambito">Ámbito del tipo</param>
        /// <param name="p_configuracion">Configuración del servicio</param>
        private void Incluye(Type p_tipo, ServiceLifetime p_ambito, Func<IServiceProvider, object> p_configuracion)
        {
            configuraciones.Add(
                new ConfiguracionAMedida(
                    p_tipo,
                    p_ambito,
                    p_configuracion
                )
            );
        }

        /// <summary>
        /// Incluye un servicio singleton
        /// </summary>
        /// <typeparam name="T">Categoría del tipo</typeparam>
        /// <param name="p_instancia">Instancia del tipo</param>
        public void IncluyeSingleton<T>(T p_instancia)
            where T : class
        {
            // typeof(T) is the static type, not the instance's runtime type. Passing a derived
            // object typed as its base registers it only under the base.
            IncluyeSingleton(typeof(T), p_instancia);
        }

        /// <summary>
        /// Incluye un servicio singleton
        /// </summary>
        /// <param name="p_tipo">Categoría del tipo</param>
        /// <param name="p_instancia">Instancia del tipo</param>
        public void IncluyeSingleton(Type p_tipo, object p_instancia)
        {
            configuraciones.Add(
                new ConfiguracionSingleton(
                    p_tipo,
                    p_instancia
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
        internal void Configura(IServiceCollection p_servicios)
        {
            // Entries are added to the collection in inclusion order. With several entries for one
            // type, the last one added is what a single-service resolution returns.
            foreach (var configuracion in configuraciones) configuracion.Configura(p_servicios);
        }

        /// <summary>
        /// Configuración estándar del servicio
        /// </summary>
        private class ConfiguracionEstandar : IConfiguracion
        {
            /// <summary>
            /// Tipo de la configuración
            /// </summary>
            private readonly Type tipo;
            /// <summary>
            /// Implementación del tipo a usar
            /// </summary>
            private readonly Type implementacion;
            /// <summary>
            /// Ámbito del tipo
            /// </summary>
            internal readonly ServiceLifetime ambito;
            /// <summary>
            /// Tipo del elemento
            /// </summary>
            public Type Tipo => tipo;

            public ConfiguracionEstandar(Type p_tipo, Type p_implementacion, ServiceLifetime p_ambito)
            {
                tipo = p_tipo;
                implementacion = p_implementacion;
                ambito = p_ambito;
            }

            public void Configura(IServiceCollection p_servicios)
            {
                // The lifetime is chosen here, when Configura runs, from the value stored at
                // inclusion.
                switch (ambito)
                {
                    case ServiceLifetime.Transient:
                        p_servicios.AddTransient(tipo, implementacion);
                        break;
                    case ServiceLifetime.Scoped:
                        p_servicios.AddScoped(tipo, implementacion);
                        break;
                    case ServiceLifetime.Singleton:
                        p_servicios.AddSingleton(tipo, implementacion);
                        break;
                    // Reached only by a value outside the three defined lifetimes, such as an
                    // integer cast to ServiceLifetime.
                    default: throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Configuración a medida del servicio
        /// </summary>
        private class ConfiguracionAMedida : IConfiguracion
        {
            /// <summary>
            /// Tipo de la configuración
            /// </summary>
            private readonly Type tipo;

            /// <summary>
            /// Ámbito del tipo
            /// </summary>
            internal readonly ServiceLifetime ambito;

            /// <summary>
            /// Configuración del servicio
            /// </summary>
            internal readonly Func<IServiceProvider, object> configuracion;

            /// <summary>
            /// Tipo del elemento
            /// </summary>
            public Type Tipo => tipo;

            public ConfiguracionAMedida(Type p_tipo, ServiceLifetime p_ambito, Func<IServiceProvider, object> p_configuracion)
            {
                tipo = p_tipo;
                ambito = p_ambito;
                configuracion = p_configuracion;
            }

            public void Configura(IServiceCollection p_servicios)
            {
                switch (ambito)
                {
                    case ServiceLifetime.Transient:
                        // The factory overload: the container calls the function instead of
                        // constructing a type.
                        p_servicios.AddTransient(tipo, configuracion);
                        break;
                    case ServiceLifetime.Scoped:
                        p_servicios.AddScoped(tipo, configuracion);
                        break;
                    case ServiceLifetime.Singleton:
                        p_servicios.AddSingleton(tipo, configuracion);
                        break;
                    default: throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Configuración de un servicio singleton
        /// </summary>
        private class ConfiguracionSingleton : IConfiguracion
        {
            /// <summary>
            /// Tipo de la configuración
            /// </summary>
            private readonly Type tipo;

            /// <summary>
            /// Instancia del servicio
            /// </summary>
            internal readonly object instancia;

            /// <summary>
            /// Tipo del elemento
            /// </summary>
            public Type Tipo => tipo;

            public ConfiguracionSingleton(Type p_tipo, object p_instancia)
            {
                tipo = p_tipo;
                instancia = p_instancia;
            }

            public void Configura(IServiceCollection p_servicios)
            {
                // Registers the stored instance itself, so every resolution in any scope returns
                // that same object and the container never creates another.
                p_servicios.AddSingleton(tipo, instancia);
            }
        }
    }
}
