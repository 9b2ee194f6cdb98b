// Stand-in for the WCF RIA Services client: DomainDataSource, a DomainContext whose adds and edits
// stay pending until submitted, and an in-process stand-in of the server that keeps them.
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.DomainServices.Client;
using System.Windows;

namespace System.Windows.Controls
{
    public class DomainDataSource : FrameworkElement
    {
        public DomainContext DomainContext { get; set; }
    }
}

namespace System.ServiceModel.DomainServices.Client
{
    public abstract class Entity
    {
        internal DomainContext Context;

        /// <summary>An edit of an entity that a context holds is pending until submitted.</summary>
        protected void RaiseDataMemberChanged(string propertyName)
        {
            if (this.Context != null)
            {
                this.Context.Pend(this);
            }
        }
    }

    public class EntitySet<TEntity> where TEntity : Entity
    {
        private readonly DomainContext _context;

        internal EntitySet(DomainContext context)
        {
            this._context = context;
        }

        public void Add(TEntity entity)
        {
            entity.Context = this._context;
            this._context.Pend(entity);
        }
    }

    public abstract class DomainContext
    {
        private readonly List<Entity> _pending = new List<Entity>();

        protected DomainContext(DomainClient domainClient)
        {
            this.DomainClient = domainClient;
        }

        public DomainClient DomainClient { get; private set; }

        public bool HasChanges { get { return this._pending.Count > 0; } }

        /// <summary>Hands the pending changes to the server; its answer calls back through the dispatcher.</summary>
        public SubmitOperation SubmitChanges(Action<SubmitOperation> callback, object userState)
        {
            var operation = new SubmitOperation(this._pending.ToList());
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                this.DomainClient.Submit(operation.ChangeSet);
                this._pending.RemoveAll(operation.ChangeSet.Contains);
                if (callback != null)
                {
                    callback(operation);
                }
            });
            return operation;
        }

        protected EntitySet<TEntity> CreateEntitySet<TEntity>() where TEntity : Entity
        {
            return new EntitySet<TEntity>(this);
        }

        internal void Pend(Entity entity)
        {
            if (!this._pending.Contains(entity))
            {
                this._pending.Add(entity);
            }
        }
    }

    public class SubmitOperation
    {
        internal SubmitOperation(IList<Entity> changeSet)
        {
            this.ChangeSet = changeSet;
        }

        public IList<Entity> ChangeSet { get; private set; }
    }

    /// <summary>The in-process stand-in of the server: it keeps each entity submitted to it.</summary>
    public class DomainClient
    {
        public DomainClient()
        {
            this.Entities = new List<Entity>();
        }

        public IList<Entity> Entities { get; private set; }

        internal void Submit(IEnumerable<Entity> changes)
        {
            foreach (var entity in changes.Where(entity => !this.Entities.Contains(entity)))
            {
                this.Entities.Add(entity);
            }
        }
    }
}
