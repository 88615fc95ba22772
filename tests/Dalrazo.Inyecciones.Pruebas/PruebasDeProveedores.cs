using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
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
        public class OpcionesDeNombre
        {
            public string Nombre { get; set; }
        }

        [Fact]
        public void ElProveedorDeInyeccionGuardaCadaOpcionUnaVezYLasAplica()
        {
            var proveedor = new ProveedorDeOpcionesDeInyeccion();
            Assert.Same(proveedor.Servicios(), proveedor.Servicios());
            Assert.Same(proveedor.Opciones(), proveedor.Opciones());
            Assert.Same(proveedor.Inyecciones(), proveedor.Inyecciones());
            proveedor.Servicios().IncluyeSingleton<List<string>>();
            proveedor.Opciones().Incluye<OpcionesDeNombre>(c => c.GetSection("Opciones"));
            proveedor.Inyecciones().Usa(s => s.AddSingleton("libre"));

            var configuracion = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string> { ["Opciones:Nombre"] = "Ana" })
                .Build();
            var servicios = new ServiceCollection();
            servicios.ConfiguraServicios(proveedor);
            servicios.ConfiguraOpciones(proveedor, configuracion);
            servicios.ConfiguraInyecciones(proveedor);

            var resueltos = servicios.BuildServiceProvider();
            Assert.NotNull(resueltos.GetRequiredService<List<string>>());
            Assert.Equal("Ana", resueltos.GetRequiredService<IOptions<OpcionesDeNombre>>().Value.Nombre);
            Assert.Equal("libre", resueltos.GetRequiredService<string>());
        }

        [Fact]
        public async Task ElProveedorDeConfiguracionGuardaLasConfiguracionesUnaVezYLasAplica()
        {
            var proveedor = new ProveedorDeOpcionesDeConfiguracion();
            var configuraciones = proveedor.Configuraciones();
            Assert.Same(configuraciones, proveedor.Configuraciones());
            Assert.Same(configuraciones, Assert.Single(proveedor.DameTodas()));
            configuraciones.Incluye(a => a.Run(c => { c.Response.StatusCode = 204; return Task.CompletedTask; }));

            var aplicacion = new ApplicationBuilder(new ServiceCollection().BuildServiceProvider());
            aplicacion.ConfiguraConfiguraciones(proveedor);
            var contexto = new DefaultHttpContext();
            await aplicacion.Build()(contexto);

            Assert.Equal(204, contexto.Response.StatusCode);
        }
    }
}
