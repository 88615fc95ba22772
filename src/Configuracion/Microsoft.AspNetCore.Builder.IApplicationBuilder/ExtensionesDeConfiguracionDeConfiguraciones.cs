using Microsoft.AspNetCore.Builder;

namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Extensiones para la configuración de configuraciones
    /// </summary>
    public static class ExtensionesDeConfiguracionDeConfiguraciones
    {
        /// <summary>
        /// Configura las configuraciones especificadas
        /// </summary>
        /// <param name="p_aplicacion">Aplicación donde realizar la configuración</param>
        /// <param name="p_opciones">Opciones que configurar</param>
        public static void ConfiguraConfiguraciones(this IApplicationBuilder p_aplicacion, OpcionesDeConfiguraciones p_opciones)
        {
            p_opciones.Configura(p_aplicacion);
        }

        /// <summary>
        /// Configura las configuraciones proveídas por el proveedor indicado
        /// </summary>
        /// <param name="p_aplicacion">Aplicación donde realizar la configuración</param>
        /// <param name="p_opciones">Opciones que configurar</param>
        public static void ConfiguraConfiguraciones(this IApplicationBuilder p_aplicacion, ProveedorDeOpcionesDeConfiguracion p_opciones)
        {
            // Configuraciones() creates and stores the options when missing, so this never
            // receives null. With nothing included, configuring does nothing.
            ConfiguraConfiguraciones(p_aplicacion, p_opciones.Configuraciones());
        }

        /// <summary>
        /// Obtiene las opciones de configuración de configuraciones
        /// </summary>
        /// <param name="p_proveedor">Proveedor de opciones</param>
        /// <returns>Opciones de configuración de configuraciones</returns>
        public static OpcionesDeConfiguraciones Configuraciones(this ProveedorDeOpcionesDeConfiguracion p_proveedor)
        {
            // Get-or-create: repeated calls return the same stored instance, so inclusions made in
            // different places accumulate in one list.
            var opciones = p_proveedor.Dame<OpcionesDeConfiguraciones>();
            if (opciones == null)
            {
                opciones = new OpcionesDeConfiguraciones();
                // T is inferred as OpcionesDeConfiguraciones, which is the same key Dame looks up.
                p_proveedor.Asigna(opciones);
            }

            return opciones;
        }
    }
}
