/*
 * Sends each output item to every Worker in Tasks by calling its Resume in collection order, and
 * starts or stops them all together. Tasks is a live collection that callers fill, and changing it
 * while one of these loops runs throws InvalidOperationException.
 */
using System.Collections.ObjectModel;

namespace LanleDor
{
    /// <summary>
    /// Hands every item it outputs to each of its tasks.
    /// </summary>
    public class WorkerOutputManager<T>
    {
        public WorkerOutputManager()
        {
            this.Tasks = new Collection<Worker<T>>();
        }

        public Collection<Worker<T>> Tasks { get; private set; }

        public void StartAll()
        {
            foreach (var task in this.Tasks)
            {
                task.Start();
            }
        }

        public void StopAll()
        {
            foreach (var task in this.Tasks)
            {
                task.Stop();
            }
        }

        public void Output(T item)
        {
            foreach (var task in this.Tasks)
            {
                task.Resume(item);
            }
        }
    }
}
