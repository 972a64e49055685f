using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace QuabeTix.Backup.Core.Context
{
    /// <summary>
    /// Funciones de extensión para operaciones LINQ asíncronas
    /// </summary>
    public static class ExtensionLinq
    {
        /// <summary>
        /// Funcion para iterar de forma asíncrona en una lista
        /// </summary>
        /// <typeparam name="T">Tipo de objeto con el que se está trabajando</typeparam>
        /// <param name="list">Lista con el tipo de objeto con el que se está trabajando</param>
        /// <param name="func">Función lambda asíncrona</param>
        /// <returns>Tarea de tipo Task</returns>
        public static async Task ForEachAsync<T>(this IEnumerable<T> list, Func<T, Task> func)
        {
            // Items are processed strictly one after another: each awaited task finishes before
            // the next item's function starts. An empty list completes at once.
            foreach (var value in list)
            {
                // An exception thrown by func stops the loop, so later items are not processed.
                await func(value);
            }
        }
    }
}
