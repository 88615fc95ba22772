namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Opciones de configuración de la aplicación guardadas en el proveedor de opciones de configuración
    /// </summary>
    public interface IOpcionesDeConfiguracion
    {
    }
}
