/*
 * Tests for options injection. Each test fills an OpcionesDeInyeccionDeOpciones and then checks
 * the result in two ways: through IOptions resolved from a service collection configured against
 * an in-memory configuration, and through CargaOpciones filling an existing instance.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System.Collections.Generic;
using Xunit;

namespace Dalrazo.Inyecciones.Configuraciones.Pruebas
{
    /// <summary>
    /// Pruebas de la inyección de opciones
    /// </summary>
    public class PruebasDeOpciones
    {
        public class OpcionesDeSaludo
        {
            public string Texto { get; set; }
            public int Veces { get; set; }
        }

        /// <summary>
        /// The in-memory configuration has a Saludo section with Texto "hola" and Veces "2", and
        /// binding turns the string "2" into the int 2. It is also shared with the provider tests.
        /// </summary>
        internal static readonly IConfiguration configuracion = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["Saludo:Texto"] = "hola", ["Saludo:Veces"] = "2" })
            .Build();

        private static OpcionesDeSaludo Resuelve(OpcionesDeInyeccionDeOpciones p_opciones)
        {
            // AddOptions registers the IOptions infrastructure, and ConfiguraOpciones then adds
            // the configuration for each included type.
            var servicios = new ServiceCollection().AddOptions();
            servicios.ConfiguraOpciones(p_opciones, configuracion);
            return servicios.BuildServiceProvider().GetRequiredService<IOptions<OpcionesDeSaludo>>().Value;
        }

        [Fact]
        public void IncluyeConSeccionEnlazaLasOpcionesDeLaConfiguracion()
        {
            var opciones = new OpcionesDeInyeccionDeOpciones();
            opciones.Incluye<OpcionesDeSaludo>(c => c.GetSection("Saludo"));

            var saludo = Resuelve(opciones);
            Assert.Equal("hola", saludo.Texto);
            Assert.Equal(2, saludo.Veces);

            var cargado = new OpcionesDeSaludo();
            opciones.CargaOpciones(ref cargado, configuracion);
            Assert.Equal("hola", cargado.Texto);
            Assert.Equal(2, cargado.Veces);
        }

        [Fact]
        public void UnSegundoIncluyeDelMismoTipoSustituyeAlPrimero()
        {
            var opciones = new OpcionesDeInyeccionDeOpciones();
            opciones.Incluye<OpcionesDeSaludo>(c => c.GetSection("Saludo"));
            // The second Incluye replaces the section binding. Texto is therefore the delegate's
            // "adiós", and Veces stays 0 because nothing binds it.
            opciones.Incluye<OpcionesDeSaludo>(o => o.Texto = "adiós");

            var saludo = Resuelve(opciones);
            Assert.Equal("adiós", saludo.Texto);
            Assert.Equal(0, saludo.Veces);

            // Veces starts at 5 and is still 5 afterwards. This shows that CargaOpciones applied
            // only the remaining delegate and did not reset the other properties.
            var cargado = new OpcionesDeSaludo { Veces = 5 };
            opciones.CargaOpciones(ref cargado, configuracion);
            Assert.Equal("adiós", cargado.Texto);
            Assert.Equal(5, cargado.Veces);
        }

        [Fact]
        public void QuitaDejaLasOpcionesSinConfigurar()
        {
            var opciones = new OpcionesDeInyeccionDeOpciones();
            opciones.Incluye<OpcionesDeSaludo>(c => c.GetSection("Saludo"));
            // After Quita no configuration is left for the type, so both the resolved options and
            // the loaded instance keep Texto null.
            opciones.Quita<OpcionesDeSaludo>();

            Assert.Null(Resuelve(opciones).Texto);
            var cargado = new OpcionesDeSaludo();
            opciones.CargaOpciones(ref cargado, configuracion);
            Assert.Null(cargado.Texto);
        }
    }
}
