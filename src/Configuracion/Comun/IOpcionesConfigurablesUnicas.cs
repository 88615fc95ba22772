namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Métodos configurables para las opciones de configuración
    /// </summary>
    /// <typeparam name="T">Tipo de las configuraciones</typeparam>
    public interface IOpcionesConfigurablesUnicas<T>
    {
        /// <summary>
        /// Configuración inicial
        /// </summary>
        T Configuracion { get; protected set; }

        #region Métodos para configuraciones

        /// <summary>
        /// Asigna la configuración
        /// </summary>
        /// <param name="p_configuracion">Configuración</param>
        public void AsignaConfiguracion(T p_configuracion)
        {
            // The interface's protected setter is reachable from this default method but not from
            // outside callers.
            Configuracion = p_configuracion;
        }

        /// <summary>
        /// Quita la configuración
        /// </summary>
        public void QuitaConfiguracion()
        {
            // For a value type T this stores the zero value, not an absent one.
            Configuracion = default;
        }
        #endregion
    }
}
