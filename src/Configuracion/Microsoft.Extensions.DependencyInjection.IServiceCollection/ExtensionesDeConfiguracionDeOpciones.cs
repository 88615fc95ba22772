using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Extensiones para la configuración de opciones
    /// </summary>
    public static class ExtensionesDeConfiguracionDeOpciones
    {
        /// <summary>
        /// Configura las opciones indicadas
        /// </summary>
        /// <param name="p_servicios">Servicios donde realizar la configuración</param>
        /// <param name="p_opciones">Opciones que configurar</param>
        /// <param name="p_configuracion">Configuración de la aplicación</param>
        public static void ConfiguraOpciones(this IServiceCollection p_servicios, OpcionesDeInyeccionDeOpciones p_opciones, IConfiguration p_configuracion)
        {
            // p_configuracion is passed on to every entry, although entries built from an action
            // ignore it.
            p_opciones.Configura(p_servicios, p_configuracion);
        }

        /// <summary>
        /// Configura las opciones proveídas por el proveedor indicado
        /// </summary>
        /// <param name="p_servicios">Servicios donde realizar la configuración</param>
        /// <param name="p_opciones">Proveedor de opciones que configurar</param>
        /// <param name="p_configuracion">Configuración de la aplicación</param>
        public static void ConfiguraOpciones(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones, IConfiguration p_configuracion)
        {
            // Opciones() creates the options when missing, so this never passes null. With no
            // entries, no options are registered.
            ConfiguraOpciones(p_servicios, p_opciones.Opciones(), p_configuracion);
        }

        /// <summary>
        /// Obtiene las opciones de configuración de opciones
        /// </summary>
        /// <param name="p_proveedor">Proveedor de opciones</param>
        /// <returns>Opciones de configuración de opciones</returns>
        public static OpcionesDeInyeccionDeOpciones Opciones(this ProveedorDeOpcionesDeInyeccion p_proveedor)
        {
            // Get-or-create: all callers share the instance stored under
            // OpcionesDeInyeccionDeOpciones. Incluye calls from different places land in one list,
            // and a later Incluye for the same T replaces an earlier one.
            var opciones = p_proveedor.Dame<OpcionesDeInyeccionDeOpciones>();
            if (opciones == null)
            {
                opciones = new OpcionesDeInyeccionDeOpciones();
                p_proveedor.Asigna(opciones);
            }

            return opciones;
        }
    }
}
