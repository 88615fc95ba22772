/*
 * Tests for the common members of configurable options, reached through IOpcionesConfigurables and
 * IOpcionesConfigurablesUnicas. Registros measures how many configurations OpcionesDeInyecciones
 * holds by counting the registrations ConfiguraInyecciones leaves in a fresh collection; each
 * configuration here adds exactly one.
 */
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Dalrazo.Inyecciones.Configuraciones.Pruebas
{
    /// <summary>
    /// Pruebas de los métodos comunes de las opciones configurables
    /// </summary>
    public class PruebasDeOpcionesConfigurables
    {
        /// <summary>
        /// Configuración propia que registra un texto
        /// </summary>
        private class ConfiguracionDeTexto : OpcionesDeInyecciones.IConfiguracion
        {
            public void Configura(IServiceCollection p_servicios)
            {
                p_servicios.AddSingleton("propia");
            }
        }

        /// <summary>
        /// Opciones con una única configuración
        /// </summary>
        private class OpcionesUnicas : IOpcionesConfigurablesUnicas<string>
        {
            /// <summary>
            /// The property is implemented explicitly, so it is reached only through the interface,
            /// which is how the test uses it.
            /// </summary>
            string IOpcionesConfigurablesUnicas<string>.Configuracion { get; set; }
        }

        private static int Registros(OpcionesDeInyecciones p_opciones)
        {
            var servicios = new ServiceCollection();
            servicios.ConfiguraInyecciones(p_opciones);
            return servicios.Count;
        }

        [Fact]
        public void IncluyeYQuitaConfiguracionesPorSuTipo()
        {
            var opciones = new OpcionesDeInyecciones();
            // Both variables refer to one instance, so changes made through the interface show up
            // in Registros(opciones).
            IOpcionesConfigurables<OpcionesDeInyecciones.IConfiguracion> configurables = opciones;
            opciones.Usa(s => s.AddSingleton(new object()));
            configurables.IncluyeConfiguracion(new ConfiguracionDeTexto());
            // Two registrations result: the object singleton from Usa and the "propia" string from
            // ConfiguracionDeTexto.
            Assert.Equal(2, Registros(opciones));

            // Removing by the concrete type drops only ConfiguracionDeTexto, which leaves the
            // registration added by Usa.
            configurables.QuitaConfiguraciones<ConfiguracionDeTexto>();
            Assert.Equal(1, Registros(opciones));

            configurables.IncluyeConfiguracion(new ConfiguracionDeTexto());
            // Removing by the IConfiguracion interface type drops every configuration, including
            // the one Usa added, so the count falls to 0.
            configurables.QuitaConfiguraciones(typeof(OpcionesDeInyecciones.IConfiguracion));
            Assert.Equal(0, Registros(opciones));
        }

        [Fact]
        public void AsignaYQuitaLaConfiguracionUnica()
        {
            IOpcionesConfigurablesUnicas<string> opciones = new OpcionesUnicas();
            opciones.AsignaConfiguracion("única");
            Assert.Equal("única", opciones.Configuracion);

            // QuitaConfiguracion leaves the property null.
            opciones.QuitaConfiguracion();
            Assert.Null(opciones.Configuracion);
        }
    }
}
