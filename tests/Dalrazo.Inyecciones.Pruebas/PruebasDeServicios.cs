/*
 * Tests for registering services with their lifetimes and for a service registered together with
 * its dependents. OpcionesDeInyeccionDeServicios is filled by type, factory or instance, applied
 * with ConfiguraServicios and then inspected through the resulting descriptors. IncluyeServicio
 * takes an OpcionesDeServicio subclass whose constructor declares the dependents. CicloDe reads
 * the lifetime of the single descriptor for a type.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using Xunit;

namespace Dalrazo.Inyecciones.Configuraciones.Pruebas
{
    /// <summary>
    /// Pruebas de la inyección de servicios y de los servicios con sus dependientes
    /// </summary>
    public class PruebasDeServicios
    {
        public interface IServicio { }
        public class Servicio : IServicio
        {
            /// <summary>
            /// Servicio takes Dependencia and Contador from the container. Contador's only
            /// constructor needs an int, so each test supplies it through a factory or an instance.
            /// </summary>
            public Servicio(Dependencia p_dependencia, Contador p_contador)
            {
                Dependencia = p_dependencia;
                Contador = p_contador;
            }
            public Dependencia Dependencia { get; }
            public Contador Contador { get; }
        }
        public class Dependencia { }
        public class Contador
        {
            public Contador(int p_valor) { Valor = p_valor; }
            public int Valor { get; }
        }

        /// <summary>
        /// Opciones de servicio con un dependiente por tipo y otro por factoría
        /// </summary>
        public class OpcionesDelServicio : OpcionesDeServicio
        {
            public OpcionesDelServicio()
            {
                Usa<Dependencia, Dependencia>();
                // This registers Contador under the object service type with a factory that always
                // gives Valor 7, and it fixes Transient whatever lifetime the service gets. The
                // test sees Transient descriptors for both Contador and object.
                Usa<object, Contador>(p => new Contador(7), ServiceLifetime.Transient);
            }
        }

        private static ServiceLifetime CicloDe<T>(IServiceCollection p_servicios)
        {
            // Single throws unless exactly one descriptor has that service type, so each lifetime
            // check also rules out duplicate registrations.
            return p_servicios.Single(d => d.ServiceType == typeof(T)).Lifetime;
        }

        [Fact]
        public void ConfiguraServiciosIncluyeCadaServicioConSuCicloDeVida()
        {
            var opciones = new OpcionesDeInyeccionDeServicios();
            opciones.IncluyeTransient<IServicio, Servicio>();
            opciones.IncluyeScoped<Contador>(p => new Contador(3));
            var dependencia = new Dependencia();
            opciones.IncluyeSingleton(dependencia);
            opciones.IncluyeSingleton<object>();
            // Quita<object> removes the object registration, leaving three descriptors: IServicio,
            // Contador and Dependencia.
            opciones.Quita<object>();

            var servicios = new ServiceCollection();
            servicios.ConfiguraServicios(opciones);

            Assert.Equal(3, servicios.Count);
            Assert.Equal(ServiceLifetime.Transient, CicloDe<IServicio>(servicios));
            Assert.Equal(ServiceLifetime.Scoped, CicloDe<Contador>(servicios));
            Assert.Equal(ServiceLifetime.Singleton, CicloDe<Dependencia>(servicios));
            using var proveedor = servicios.BuildServiceProvider();
            // Contador is Scoped, so Servicio is resolved from a scope.
            using var ambito = proveedor.CreateScope();
            var servicio = Assert.IsType<Servicio>(ambito.ServiceProvider.GetRequiredService<IServicio>());
            Assert.Same(dependencia, servicio.Dependencia);
            // Valor 3 comes from the scoped factory, and Dependencia is the exact instance
            // registered as a singleton.
            Assert.Equal(3, servicio.Contador.Valor);
        }

        [Fact]
        public void QuitaPorTipoQuitaTodasLasFormasDeEseTipoYSoloEsas()
        {
            var opciones = new OpcionesDeInyeccionDeServicios();
            opciones.IncluyeSingleton<Dependencia>();
            opciones.IncluyeTransient<Contador>(p => new Contador(1));
            opciones.IncluyeSingleton(new Contador(2));
            // Quita with a Type removes both the factory form and the instance form of Contador,
            // but not Dependencia.
            opciones.Quita(typeof(Contador));

            var servicios = new ServiceCollection();
            servicios.ConfiguraServicios(opciones);

            Assert.Equal(typeof(Dependencia), Assert.Single(servicios).ServiceType);
        }

        [Fact]
        public void IncluyeServicioRegistraElServicioYSusDependientesConElCicloDeVidaElegido()
        {
            var servicios = new ServiceCollection();
            // The delegate sets Singleton for the service. IServicio and Servicio take that
            // lifetime, as does Dependencia, which was declared with no lifetime; the factory
            // dependent keeps Transient.
            servicios.IncluyeServicio<IServicio, Servicio, OpcionesDelServicio>(o => o.TieneCicloDeVida(ServiceLifetime.Singleton));

            Assert.Equal(ServiceLifetime.Singleton, CicloDe<IServicio>(servicios));
            Assert.Equal(ServiceLifetime.Singleton, CicloDe<Servicio>(servicios));
            Assert.Equal(ServiceLifetime.Singleton, CicloDe<Dependencia>(servicios));
            Assert.Equal(ServiceLifetime.Transient, CicloDe<Contador>(servicios));
            Assert.Equal(ServiceLifetime.Transient, CicloDe<object>(servicios));
            using var proveedor = servicios.BuildServiceProvider();
            var servicio = Assert.IsType<Servicio>(proveedor.GetRequiredService<IServicio>());
            // Resolving IServicio and resolving Servicio give the same object, so the interface
            // shares the Servicio singleton and does not create a second one.
            Assert.Same(proveedor.GetRequiredService<Servicio>(), servicio);
            Assert.Same(proveedor.GetRequiredService<Dependencia>(), servicio.Dependencia);
            // Valor 7 shows that Servicio's Contador came from the dependent factory in
            // OpcionesDelServicio.
            Assert.Equal(7, servicio.Contador.Valor);
            Assert.IsType<Contador>(proveedor.GetRequiredService<object>());
        }
    }
}
