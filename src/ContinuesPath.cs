namespace DalriVex {
    public enum Statuses
    {
        Next,
        NextImmediately,
        Error,
        Wait,
    }

    public delegate Statuses DContinueAction();
    /// <summary>
    /// Like DContinueAction, but the callback is given a ContinuesPath.
    /// </summary>
    public delegate Statuses DContinueActionWithPath(ContinuesPath path);
    public delegate void DContinueVoidAction();
    
    public delegate void DContinuesPathEvent(ContinuesPath path);
}
