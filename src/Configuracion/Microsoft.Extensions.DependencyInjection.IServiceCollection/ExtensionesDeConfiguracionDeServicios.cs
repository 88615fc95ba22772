using Microsoft.Extensions.DependencyInjection;
using System;

namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Extensiones para la configuración de servicios
    /// </summary>
    public static class ExtensionesDeConfiguracionDeServicios
    {
        /// <summary>
        /// Configura los servicios indicados
        /// </summary>
        /// <param name="p_servicios">Servicios donde realizar la configuración</param>
        /// <param name="p_opciones">Opciones que configurar</param>
        public static void ConfiguraServicios(this IServiceCollection p_servicios, OpcionesDeInyeccionDeServicios p_opciones)
        {
            p_opciones.Configura(p_servicios);
        }

        /// <summary>
        /// Configura los servicios proveídos por el proveedor indicado
        /// </summary>
        /// <param name="p_servicios">Servicios donde realizar la configuración</param>
        /// <param name="p_opciones">Opciones que configurar</param>
        public static void ConfiguraServicios(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones)
        {
            // Servicios() creates the options when missing, so this never passes null.
            ConfiguraServicios(p_servicios, p_opciones.Servicios());
        }

        /// <summary>
        /// Obtiene las opciones de configuración de servicios
        /// </summary>
        /// <param name="p_proveedor">Proveedor de opciones</param>
        /// <returns>Opciones de configuración de servicios</returns>
        public static OpcionesDeInyeccionDeServicios Servicios(this ProveedorDeOpcionesDeInyeccion p_proveedor)
        {
            // Later calls return the same stored instance, so registrations accumulate until
            // ConfiguraServicios copies them into the collection.
            var opciones = p_proveedor.Dame<OpcionesDeInyeccionDeServicios>();
            // Si no existe lo generamos y lo asignamos
            if (opciones == null)
            {
                opciones = new OpcionesDeInyeccionDeServicios();
                p_proveedor.Asigna(opciones);
            }

            return opciones;
        }

        /// <summary>
        /// Incluye un servicio con las opciones indicadas
        /// </summary>
        /// <typeparam name="TServicio">Tipo del servicio</typeparam>
        /// <typeparam name="TImplementacion">Tipo de la implementación</typeparam>
        /// <typeparam name="TOpciones">Tipo de las opciones del servicio</typeparam>
        /// <param name="p_servicios">Servicios donde realizar la configuración</param>
        /// <param name="p_opciones">Configuración de las opciones del servicio</param>
        /// <returns>Servicios configurados</returns>
        public static IServiceCollection IncluyeServicio<TServicio, TImplementacion, TOpciones>
        (this IServiceCollection p_servicios, Action<TOpciones> p_opciones)
        where TServicio : class
        where TImplementacion : class, TServicio
        where TOpciones : OpcionesDeServicio, new()
        {
            // Obtenemos las opciones del servicio
            var opciones = new TOpciones();
            // The callback runs before anything is registered, so its Usa and TieneCicloDeVida
            // calls decide both the dependent descriptors and the lifetime used below. Without
            // such calls the lifetime stays Scoped.
            p_opciones(opciones);

            // Configuramos las servicios dependientes
            foreach (var servicio in opciones.Descriptores) p_servicios.Add(servicio);

            // Configuramos la implementación concreta
            p_servicios.Add(
                ServiceDescriptor.Describe(
                    typeof(TImplementacion),
                    typeof(TImplementacion),
                    opciones.CicloDeVida
                )
            );

            // Configuramos el servicio
            if (!typeof(TServicio).Equals(typeof(TImplementacion)))
            {
                // The service type forwards to the implementation's registration, so with Scoped
                // or Singleton both resolve to one shared instance. Equal types are skipped
                // because this factory would then resolve itself.
                p_servicios.Add(
                    ServiceDescriptor.Describe(
                        typeof(TServicio),
                        servicios => servicios.GetRequiredService<TImplementacion>(),
                        opciones.CicloDeVida
                    )
                );
            }

            // The same collection is returned so calls can be chained.
            return p_servicios;
        }
    }
}
