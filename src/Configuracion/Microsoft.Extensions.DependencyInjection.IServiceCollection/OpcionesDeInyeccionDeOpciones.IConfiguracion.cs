namespace Dalrazo.Inyecciones.Configuraciones
{
    public partial class OpcionesDeInyeccionDeOpciones
    {
        /// <summary>
        /// Reconoce la configuración de las opciones del tipo indicado
        /// </summary>
        /// <typeparam name="T">Tipo de las opciones</typeparam>
        private interface IConfiguracion<T>
        {
        }
    }
}
