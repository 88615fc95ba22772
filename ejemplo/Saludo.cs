using Dalrazo.Inyecciones.Configuraciones;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using System.Collections.Concurrent;

namespace Dalrazo.Inyecciones.Ejemplo
{
    /// <summary>
    /// Opciones del saludo, enlazadas a la sección Saludo de appsettings.json
    /// </summary>
    public class OpcionesDeSaludo
    {
        /// <summary>
        /// Fórmula del saludo: {0} es el nombre y {1} el número de visita
        /// </summary>
        public string Formula { get; set; }
    }

    /// <summary>
    /// Cuenta las visitas de cada nombre
    /// </summary>
    public interface IContadorDeVisitas
    {
        /// <summary>
        /// Suma una visita del nombre indicado
        /// </summary>
        /// <param name="p_nombre">Nombre que visita</param>
        /// <returns>Número de visitas del nombre</returns>
        int Suma(string p_nombre);
    }

    /// <summary>
    /// Contador de visitas en memoria
    /// </summary>
    public class ContadorDeVisitas : IContadorDeVisitas
    {
        /// <summary>
        /// Visitas indexadas por nombre
        /// </summary>
        private readonly ConcurrentDictionary<string, int> visitas = new ConcurrentDictionary<string, int>();

        public int Suma(string p_nombre)
        {
            // The first visit of a name stores 1, and each later one adds 1 to the stored count,
            // so the second visit returns 2. Under contention the update delegate may run more
            // than once, but the returned value is always the one stored.
            return visitas.AddOrUpdate(p_nombre, 1, (n, v) => v + 1);
        }
    }

    /// <summary>
    /// Normaliza los nombres recibidos
    /// </summary>
    public class NormalizadorDeNombres
    {
        /// <summary>
        /// Quita los espacios y pone en mayúscula la inicial
        /// </summary>
        /// <param name="p_nombre">Nombre recibido</param>
        /// <returns>Nombre normalizado, o "desconocido" si no hay nombre</returns>
        public string Normaliza(string p_nombre)
        {
            var nombre = p_nombre?.Trim();
            // A null, empty or all-space name becomes "desconocido", which is counted like any
            // other name.
            if (string.IsNullOrEmpty(nombre)) return "desconocido";
            // For example, "  aNA " becomes "Ana", so names that differ only in spaces or casing
            // share one counter.
            return char.ToUpperInvariant(nombre[0]) + nombre.Substring(1).ToLowerInvariant();
        }
    }

    /// <summary>
    /// Saluda a quien hace la petición
    /// </summary>
    public interface ISaludador
    {
        /// <summary>
        /// Compone el saludo para el nombre de la consulta de la petición
        /// </summary>
        string Saluda();
    }

    /// <summary>
    /// Saludador que toma el nombre del parámetro "nombre" de la consulta
    /// </summary>
    public class Saludador : ISaludador
    {
        private readonly IHttpContextAccessor contexto;
        private readonly OpcionesDeSaludo opciones;
        private readonly NormalizadorDeNombres normalizador;
        private readonly IContadorDeVisitas contador;

        public Saludador(IHttpContextAccessor p_contexto, IOptions<OpcionesDeSaludo> p_opciones, NormalizadorDeNombres p_normalizador, IContadorDeVisitas p_contador)
        {
            contexto = p_contexto;
            opciones = p_opciones.Value;
            normalizador = p_normalizador;
            contador = p_contador;
        }

        public string Saluda()
        {
            // A missing "nombre" parameter converts to null. Repeated parameters are joined with
            // commas before normalizing.
            var nombre = normalizador.Normaliza(contexto.HttpContext.Request.Query["nombre"]);
            // {0} takes the normalized name and {1} the visit count. For example, "Hola {0},
            // visita {1}" gives "Hola Ana, visita 2".
            return string.Format(opciones.Formula, nombre, contador.Suma(nombre));
        }
    }

    /// <summary>
    /// Opciones del saludador: usa el normalizador de nombres
    /// </summary>
    public class OpcionesDelSaludador : OpcionesDeServicio
    {
        public OpcionesDelSaludador()
        {
            // With no lifetime of its own, the dependent takes the service's lifetime, which is
            // Scoped in Program, as the tests show for Dependencia.
            Usa<NormalizadorDeNombres, NormalizadorDeNombres>();
        }
    }
}
