namespace MvvmStarter.Views
{
    /// <summary>
    /// Represents an asynchronous function or task that is to be run on a background (non-UI) thread
    /// </summary>
    /// <returns>Returns a string result</returns>
    public delegate string ProcessFunction(int counter);

    /// <summary>
    /// Represents a function that runs when a process is completed
    /// </summary>
    public delegate void ProcessCompletedFunction();
}
