using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Extensiones para la configuración de inyecciones
    /// </summary>
    public static class ExtensionesDeConfiguracionDeInyecciones
    {
        /// <summary>
        /// Configura las inyecciones indicadas
        /// </summary>
        /// <param name="p_servicios">Servicios donde realizar la configuración</param>
        /// <param name="p_opciones">Opciones que configurar</param>
        public static void ConfiguraInyecciones(this IServiceCollection p_servicios, OpcionesDeInyecciones p_opciones)
        {
            p_opciones.Configura(p_servicios);
        }

        /// <summary>
        /// Configura las inyecciones proveídas en el proveedor indicado
        /// </summary>
        /// <param name="p_servicios">Servicios donde realizar la configuración</param>
        /// <param name="p_opciones">Opciones que configurar</param>
        public static void ConfiguraInyecciones(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones)
        {
            // Inyecciones() creates the options when missing, so this never passes null.
            ConfiguraInyecciones(p_servicios, p_opciones.Inyecciones());
        }

        /// <summary>
        /// Obtiene las opciones de configuración de inyecciones
        /// </summary>
        /// <param name="p_proveedor">Proveedor de opciones</param>
        /// <returns>Opciones de configuración de inyecciones</returns>
        public static OpcionesDeInyecciones Inyecciones(this ProveedorDeOpcionesDeInyeccion p_proveedor)
        {
            // Get-or-create keyed by OpcionesDeInyecciones: later calls return the same instance,
            // so every Usa call accumulates in one list.
            var opciones = p_proveedor.Dame<OpcionesDeInyecciones>();
            if(opciones is null)
            {
                opciones = new OpcionesDeInyecciones();
                // Stored so that the next lookup finds it instead of creating another empty
                // instance.
                p_proveedor.Asigna(opciones);
            }

            return opciones;
        }
    }
}
