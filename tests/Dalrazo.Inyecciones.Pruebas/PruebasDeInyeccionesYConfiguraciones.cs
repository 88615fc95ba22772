/*
 * Tests that free registrations reach a service collection and that pipeline steps included in
 * configuration options run in the order they were included. Each test builds its own collection
 * or application builder, applies the options through the extension method, then checks the
 * resolved service or the written response.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using Xunit;

namespace Dalrazo.Inyecciones.Configuraciones.Pruebas
{
    /// <summary>
    /// Pruebas de las inyecciones libres y de los pasos de la canalización de la aplicación
    /// </summary>
    public class PruebasDeInyeccionesYConfiguraciones
    {
        [Fact]
        public void ConfiguraInyeccionesAplicaCadaRegistroLibre()
        {
            var opciones = new OpcionesDeInyecciones();
            // The queued lambda receives the service collection; the assertion shows
            // ConfiguraInyecciones applied it.
            opciones.Usa(s => s.AddSingleton("texto"));

            var servicios = new ServiceCollection();
            servicios.ConfiguraInyecciones(opciones);

            Assert.Equal("texto", servicios.BuildServiceProvider().GetRequiredService<string>());
        }

        [Fact]
        public async Task ConfiguraConfiguracionesIncluyeLosPasosEnOrdenEnLaCanalizacion()
        {
            var opciones = new OpcionesDeConfiguraciones();
            // The first step stores a marker in Items and then calls the next delegate; the second
            // step reads it. The output "primero y segundo" therefore proves that both steps ran,
            // and ran in inclusion order.
            opciones.Incluye(a => a.Use(async (c, siguiente) => { c.Items["pasos"] = "primero"; await siguiente(c); }));
            opciones.Incluye(a => a.Run(c => c.Response.WriteAsync(c.Items["pasos"] + " y segundo")));

            var aplicacion = new ApplicationBuilder(new ServiceCollection().BuildServiceProvider());
            aplicacion.ConfiguraConfiguraciones(opciones);
            var contexto = new DefaultHttpContext();
            // The body is swapped for a MemoryStream so the written text can be read back once
            // Position is reset to 0.
            contexto.Response.Body = new System.IO.MemoryStream();
            await aplicacion.Build()(contexto);

            contexto.Response.Body.Position = 0;
            Assert.Equal("primero y segundo", new System.IO.StreamReader(contexto.Response.Body).ReadToEnd());
        }
    }
}
