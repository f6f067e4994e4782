/*
 * Keeps the undo and redo stacks of C_Command. A new command empties the redo stack; Undo moves
 * the newest command to the redo stack and Redo moves it back, each returning it for the main
 * window to carry out.
 */
using System.Collections.Generic;

namespace ElvoFen
{
    public class C_UndoRedo
    {
        private Stack<C_Command> mUndo = new Stack<C_Command>();
        private Stack<C_Command> mRedo = new Stack<C_Command>();

        public void Additem(C_Command command)
        {
            mUndo.Push(command);
            mRedo.Clear();
        }

        public bool CanUndo
        {
            get { return mUndo.Count > 0; }
        }

        public bool CanRedo
        {
            get { return mRedo.Count > 0; }
        }

        public C_Command Undo()
        {
            C_Command command = mUndo.Pop();
            mRedo.Push(command);
            return command;
        }

        public C_Command Redo()
        {
            C_Command command = mRedo.Pop();
            mUndo.Push(command);
            return command;
        }

        public void Clear()
        {
            mUndo.Clear();
            mRedo.Clear();
        }
    }
}
