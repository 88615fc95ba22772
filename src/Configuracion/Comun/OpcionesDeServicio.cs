using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Opciones comunes a todos los servicios
    /// </summary>
    public class OpcionesDeServicio
    {
        /// <summary>
        /// Obtiene los descriptores de los servicios
        /// </summary>
        public IEnumerable<ServiceDescriptor> Descriptores
        {
            // Built lazily on each enumeration, so CicloDeVida is read at that moment. Entries
            // added without their own lifetime therefore follow a TieneCicloDeVida call made after
            // Usa.
            get
            {
                return serviciosUsados
                    .Select(
                    d => (d.implementacion == null)
                        ? ServiceDescriptor.Describe(d.tipo, d.servicio, d.cicloDeVida ?? CicloDeVida)
                        : ServiceDescriptor.Describe(d.tipo, d.implementacion, d.cicloDeVida ?? CicloDeVida)
                    );
            }
        }
        /// <summary>
        /// Ciclo de vida habitual de la vida de los servicios
        /// </summary>
        public ServiceLifetime CicloDeVida { get; protected set; } = ServiceLifetime.Scoped;

        /// <summary>
        /// tipo is the registered service type and servicio the implementation type. A null
        /// implementacion means the container constructs servicio itself. A null cicloDeVida means
        /// CicloDeVida applies.
        /// </summary>
        private readonly List<(Type tipo, Type servicio, Func<IServiceProvider, object> implementacion, ServiceLifetime? cicloDeVida)>
            serviciosUsados =
                new List<(Type tipo, Type servicio, Func<IServiceProvider, object> implementacion, ServiceLifetime? cicloDeVida)>();

        /// <summary>
        /// Asigna un servicio concreto con su tipo base
        /// </summary>
        /// <typeparam name="TServicio">Tipo de la clase base del servicio</typeparam>
        /// <typeparam name="TImplementacion">Tipo del servicio</typeparam>
        protected void Usa<TServicio, TImplementacion>(Func<IServiceProvider, TImplementacion> p_servicio, ServiceLifetime? p_cicloDeVida = null)
            where TServicio : class
            where TImplementacion : class, TServicio
        {
            serviciosUsados.Add((typeof(TImplementacion), typeof(TImplementacion), p_servicio, p_cicloDeVida));
            if (!typeof(TServicio).Equals(typeof(TImplementacion)))
            {
                // The base type forwards to the implementation's registration, so with Scoped or
                // Singleton both resolve to the same instance. It is skipped for equal types
                // because the forwarding factory would then resolve itself.
                serviciosUsados.Add((typeof(TServicio), typeof(TImplementacion), servicios => servicios.GetRequiredService<TImplementacion>(), p_cicloDeVida));
            }

        }

        /// <summary>
        /// Asigna un servicio concreto con su tipo base
        /// </summary>
        /// <typeparam name="TServicio">Tipo de la clase base del servicio</typeparam>
        /// <typeparam name="TImplementacion">Tipo del servicio</typeparam>
        protected void Usa<TServicio, TImplementacion>(ServiceLifetime? p_cicloDeVida = null)
            where TServicio : class
            where TImplementacion : class, TServicio
        {
            serviciosUsados.Add((typeof(TImplementacion), typeof(TImplementacion), null, p_cicloDeVida));
            if (!typeof(TServicio).Equals(typeof(TImplementacion)))
            {
                serviciosUsados.Add((typeof(TServicio), typeof(TImplementacion), servicios => servicios.GetRequiredService<TImplementacion>(), p_cicloDeVida));
            }
        }

        /// <summary>
        /// Cambia el ciclo de vida de los servicios
        /// </summary>
        /// <param name="p_cicloDeVida">Nuevo ciclo de vida</param>
        internal void TieneCicloDeVida(ServiceLifetime p_cicloDeVida)
        {
            // Internal, so outside code changes the lifetime through the extension, which returns
            // the options for chaining.
            CicloDeVida = p_cicloDeVida;
        }
    }

    /// <summary>
    /// The generic T keeps the caller's derived options type, so chained calls still see that
    /// type's own members.
    /// </summary>
    public static class OpcionesDeServicioExtensiones
    {
        /// <summary>
        /// Cambia el ciclo de vida de los servicios
        /// </summary>
        /// <param name="p_cicloDeVida">Nuevo ciclo de vida</param>
        public static T TieneCicloDeVida<T>(this T p_opciones, ServiceLifetime p_cicloDeVida) where T : OpcionesDeServicio
        {
            p_opciones.TieneCicloDeVida(p_cicloDeVida);
            return p_opciones;
        }
    }
}
