namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Opciones de inyección de servicios guardadas en el proveedor de opciones de inyección
    /// </summary>
    public interface IOpcionesDeInyeccion
    {
    }
}
