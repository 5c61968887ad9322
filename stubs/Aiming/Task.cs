// Stand-in for the IteratorTasks library's task class: the project names it only as a parameter type.
namespace Aiming.IteratorTasks
{
    public class Task { }
}
