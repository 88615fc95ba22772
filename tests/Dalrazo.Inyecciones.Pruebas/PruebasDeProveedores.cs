/*
 * Tests for the two providers. Repeated calls to each accessor return the same stored options, and
 * the extension methods accept a provider in place of the individual options. The injection test
 * registers a service, an options binding and a free registration and then resolves all three. The
 * configuration test runs a one-step pipeline built from the provider.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace Dalrazo.Inyecciones.Configuraciones.Pruebas
{
    /// <summary>
    /// Pruebas de los proveedores de opciones
    /// </summary>
    public class PruebasDeProveedores
    {
        [Fact]
        public void ElProveedorDeInyeccionGuardaCadaOpcionUnaVezYLasAplica()
        {
            var proveedor = new ProveedorDeOpcionesDeInyeccion();
            // Assert.Same checks identity, so each accessor keeps one stored instance and does not
            // build a new one on each call.
            Assert.Same(proveedor.Servicios(), proveedor.Servicios());
            Assert.Same(proveedor.Opciones(), proveedor.Opciones());
            Assert.Same(proveedor.Inyecciones(), proveedor.Inyecciones());
            proveedor.Servicios().IncluyeSingleton<List<string>>();
            // This reuses the PruebasDeOpciones in-memory configuration, whose Saludo:Texto is
            // "hola".
            proveedor.Opciones().Incluye<PruebasDeOpciones.OpcionesDeSaludo>(c => c.GetSection("Saludo"));
            proveedor.Inyecciones().Usa(s => s.AddSingleton("libre"));

            var servicios = new ServiceCollection();
            servicios.ConfiguraServicios(proveedor);
            servicios.ConfiguraOpciones(proveedor, PruebasDeOpciones.configuracion);
            servicios.ConfiguraInyecciones(proveedor);

            var resueltos = servicios.BuildServiceProvider();
            Assert.NotNull(resueltos.GetRequiredService<List<string>>());
            Assert.Equal("hola", resueltos.GetRequiredService<IOptions<PruebasDeOpciones.OpcionesDeSaludo>>().Value.Texto);
            Assert.Equal("libre", resueltos.GetRequiredService<string>());
        }

        [Fact]
        public async Task ElProveedorDeConfiguracionGuardaLasConfiguracionesUnaVezYLasAplica()
        {
            var proveedor = new ProveedorDeOpcionesDeConfiguracion();
            var configuraciones = proveedor.Configuraciones();
            Assert.Same(configuraciones, proveedor.Configuraciones());
            // DameTodas yields exactly the configuration options created by the previous call, so
            // the provider holds one entry.
            Assert.Same(configuraciones, Assert.Single(proveedor.DameTodas()));
            // The step sets 204 without calling a next delegate. Reading the status back shows
            // that the provider's options reached the pipeline.
            configuraciones.Incluye(a => a.Run(c => { c.Response.StatusCode = 204; return Task.CompletedTask; }));

            var aplicacion = new ApplicationBuilder(new ServiceCollection().BuildServiceProvider());
            aplicacion.ConfiguraConfiguraciones(proveedor);
            var contexto = new DefaultHttpContext();
            await aplicacion.Build()(contexto);

            Assert.Equal(204, contexto.Response.StatusCode);
        }
    }
}
