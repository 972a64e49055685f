using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core.Utils
{
    public class RunningActionsValidationsManager: IRunningActionsValidationsManager
    {
        private IRepository _repository;

        public RunningActionsValidationsManager(IRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Valida que no haya otra acción en ejecución de la misma categoría y settings de la acción
        /// </summary>
        /// <param name="actionName"> Acción que se va a consultar si ya se está ejecutando </param>
        /// <param name="category">Categoria de la acción</param>
        /// <returns>Indica si se puede lanzar la acción o no</returns>
        public async Task<bool> ValidateAction(string actionName, RunningActionsCategories category)
        {
            // The whole table is loaded and filtered in memory, so cost grows with the number of
            // recorded actions.
            var runningActions = await _repository.GetAllAsync<RunningActions>();
            if(runningActions.Count == 0)
            {
                return true;
            }
            // Categories are stored as the enum name, so renaming an enum member orphans existing
            // rows.
            var textCategory = category.ToString();
            var runningActionValidation = runningActions.FirstOrDefault(x =>
            {
                return x.Category == textCategory && x.ActionName == actionName;
            });

            // Si no esta en ejecucion o el tiempo de ejecución fue mayor a 6 horas, nos permite que pueda ejecutarse
            if (runningActionValidation == null || (DateTime.Now - runningActionValidation.TS).TotalHours > 6)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finalizar la acción (actualiza el campo de TS) para indicar que la acción terminó
        /// </summary>
        /// <param name="actionName">Acción que se termino</param>
        /// <param name="category">Categoria de la acción</param>
        public async Task<bool> FinishAction(string actionName, RunningActionsCategories category)
        {
            // Any failure yields false instead of throwing; a missing record still returns true.
            try
            {
                var runningActions = await _repository.GetAllAsync<RunningActions>();
                var textCategory = category.ToString();
                var registerActual = runningActions.FirstOrDefault(x =>
                {
                    return x.Category == textCategory && x.ActionName == actionName;
                });
                List<Guid> Ids = new List<Guid>();
                if (registerActual != null)
                {
                    Ids.Add(registerActual.ID);
                    await _repository.DeleteAsync<RunningActions>(Ids);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Inicia la acción en el registro de running actions
        /// </summary>
        /// <param name="actionName">Acción que se va a iniciar</param>
        /// <param name="category">Categoria de la acción</param>
        public async Task<bool> StartAction(string actionName, RunningActionsCategories category)
        {
            // Validation and the later save are separate reads, so two callers racing can both
            // pass and both write.
            if(!await ValidateAction(actionName, category)){
                return false;
            }
            var textCategory = category.ToString();
            List<RunningActions> SaveRunningActions = new List<RunningActions>();
            var runningActions = await _repository.GetAllAsync<RunningActions>();
            var runningAction = runningActions.FirstOrDefault(x =>
            {
                return x.Category == textCategory && x.ActionName == actionName;
            }) ?? default(RunningActions);

            //Nueva acción
            if(runningAction == null)
            {
                runningAction = new RunningActions()
                {
                    ID = Guid.NewGuid(),
                    TS = DateTime.Now,
                    ActionName = actionName,
                    Category = textCategory
                };
                SaveRunningActions.Add(runningAction);
                await _repository.AddAsync(SaveRunningActions);
            }
            //Actualizar AcciOn
            else
            {
                runningAction.TS = DateTime.Now;
                SaveRunningActions.Add(runningAction);
                await _repository.UpdateAsync(SaveRunningActions);
            }
            return true;
        }
    }
}
