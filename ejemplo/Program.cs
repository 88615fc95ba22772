using Dalrazo.Inyecciones.Configuraciones;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones.Ejemplo
{
    /// <summary>
    /// Aplicación web de ejemplo que configura sus servicios y su canalización con la biblioteca
    /// </summary>
    public static class Program
    {
        public static void Main(string[] p_argumentos)
        {
            var constructor = WebApplication.CreateBuilder(p_argumentos);

            // Servicios, opciones y registros libres a través del proveedor de opciones de inyección
            var inyecciones = new ProveedorDeOpcionesDeInyeccion();
            inyecciones.Servicios().IncluyeSingleton<IContadorDeVisitas, ContadorDeVisitas>();
            inyecciones.Opciones().Incluye<OpcionesDeSaludo>(c => c.GetSection("Saludo"));
            // Saludador reads the request through IHttpContextAccessor, so resolving ISaludador
            // fails unless this registration is made.
            inyecciones.Inyecciones().Usa(s => s.AddHttpContextAccessor());
            constructor.Services.ConfiguraServicios(inyecciones);
            constructor.Services.ConfiguraOpciones(inyecciones, constructor.Configuration);
            constructor.Services.ConfiguraInyecciones(inyecciones);

            // Servicio con su dependiente
            constructor.Services.IncluyeServicio<ISaludador, Saludador, OpcionesDelSaludador>(o => o.TieneCicloDeVida(ServiceLifetime.Scoped));

            // All registrations must come before Build, because the service collection is
            // read-only afterwards.
            var aplicacion = constructor.Build();

            // Atención de las peticiones a través del proveedor de opciones de configuración
            var configuraciones = new ProveedorDeOpcionesDeConfiguracion();
            // Run ends the pipeline. ISaludador is Scoped, so it is resolved from RequestServices
            // on each request rather than from the root provider.
            configuraciones.Configuraciones().Incluye(
                a => a.Run(c => c.Response.WriteAsync(c.RequestServices.GetRequiredService<ISaludador>().Saluda()))
            );
            aplicacion.ConfiguraConfiguraciones(configuraciones);

            aplicacion.Run();
        }
    }
}
