/*
 * Assigns sequential integer ids to Sterling records of type T before they are saved. The
 * constructor seeds a counter from the table's highest key, BeforeSave gives ids only to records
 * whose Id is below 1, and deletes are always allowed.
 */
using System.Linq;
using Wintellect.Sterling.Database;

namespace Telerik.WindowsPhone.Tasks
{
    public class IdentityTrigger<T> : BaseSterlingTrigger<T, int> where T : class, IBaseModel, new()
    {
        public IdentityTrigger(ISterlingDatabaseInstance database)
        {
            if(database.Query<T, int>().Any())
            {
                // With stored keys 3 and 7, for example, the next id becomes 8, and an empty table
                // leaves the counter unchanged.
                nextId = database.Query<T, int>().Max(key => key.Key) + 1;
            }
        }

        /// <summary>
        /// Static, so one counter is shared by every trigger built for the same T.
        /// </summary>
        static int nextId = 1;

        #region BaseSterlingTrigger<T,int> Members

        public override bool BeforeSave(T instance)
        {
            if (instance.Id < 1)
            {
                instance.Id = nextId++;
            }

            return true;
        }

        public override void AfterSave(T instance)
        {
        }

        public override bool BeforeDelete(int key)
        {
            return true;
        }

        #endregion
    }
}
