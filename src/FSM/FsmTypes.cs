/*
 * Declares the callback types and the contracts a StateMachine uses: IState's Enter, Event and
 * Exit each take optional arguments and return a string, and IZList links an object to its parent
 * ZData and key.
 */
namespace DalriVex.FSM
{
    public delegate void ActionEvent();
    public delegate void DZEvent(ZEventArgs args);

    public interface IState
    {
        StateMachine Parent { get; set; }
        ZData Data { get; }

        string Enter(string prevState, params object[] args);
        string Event(string name, params object[] args);
        string Exit(string nextState, params object[] args);
        void Service();
    }

    public interface IZList
    {
        ZData Parent { get; set; }
        string ParentKey { get; set; }
    }
}
