/*
 * Declares the core service contracts: a generic repository over BaseEntity types, a manager that
 * validates, starts and finishes named actions by category, scheduler queries, and an OAuth2 token
 * and session handler. Every member returns a Task except the token's AccessToken property and its
 * three name getters.
 */
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core
{

    public interface IRepository
    {
        Task UpdateAsync<T>(List<T> toUpdate) where T : BaseEntity;

        /// <summary>
        /// Products get their own combined add-or-update method, and it takes an includes array as
        /// GetByIdsAsync does.
        /// </summary>
        Task AddOrUpdateProductsAsync(List<Product> products, string[] includes);

        Task AddAsync<T>(List<T> toAdd) where T : BaseEntity;

        /// <summary>
        /// Deletion takes only Guids, so the type parameter T alone selects which entity set is
        /// targeted.
        /// </summary>
        Task DeleteAsync<T>(List<Guid> guidsToDelete) where T : BaseEntity;

        /// <summary>
        /// includes defaults to null here, so callers may omit it; GetByIdsAsync has no default and
        /// needs an argument.
        /// </summary>
        Task<List<T>> GetAllAsync<T>(string[] includes = null) where T : BaseEntity;

        Task<List<T>> GetByIdsAsync<T>(List<Guid> Ids, string[] includes) where T : BaseEntity;
    }

    public interface IRunningActionsValidationsManager 
    {
        /// <summary>
        /// Each action step takes the action name and its category and reports its outcome as a
        /// bool.
        /// </summary>
        Task<bool> ValidateAction(string actionName, RunningActionsCategories category);
        Task<bool> StartAction(string actionName, RunningActionsCategories category);
        Task<bool> FinishAction(string actionName, RunningActionsCategories category);
        
    }

    public interface ISchedulerManager 
    {
        Task<List<SchedulerDate>> GetallregistersAsyncscheduler();

        Task<List<MyFilesScheduler>> GetAllRegistersAsyncSchedulerOtherFiles();

        Task<List<GlobalConfiguration>> GetGlobalScheduler();


    }


    public interface IToken
    {
        LanvoDor.Security.Token.Schema.AccessToken AccessToken{ get; set; }
        string GetUsername();

        string GetUserNameId();
        string GetUserAction();

        Task DoLoginOauth2Async(bool omitsLoginUrl = false);

        Task GetPersistedCredentialsOauth2Async();

        Task ValidateToken();

        Task<bool> ValidateTokenStatus();

        Task CloseSessionAsync(bool deteleDB);
        
    }
}
