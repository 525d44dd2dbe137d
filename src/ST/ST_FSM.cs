using System.Collections.Generic;

/// <summary>
/// State machine of an owner: ChangeState exits the current state and enters the new one, Update
/// runs the current state.
/// </summary>
public class ST_FSM<T_STATE, T_OWNER> {
    private T_OWNER mOwner;
    private Dictionary<T_STATE, ST_FSMState<T_STATE, T_OWNER>> mStates = new Dictionary<T_STATE, ST_FSMState<T_STATE, T_OWNER>>();
    private T_STATE mCurrent;
    private ST_FSMState<T_STATE, T_OWNER> mCurrentState;

    public ST_FSM<T_STATE, T_OWNER> Initialize(T_OWNER iOwner) {
        mOwner = iOwner;
        return this;
    }

    public T_OWNER GetOwner() {
        return mOwner;
    }

    public void AddState(T_STATE iState, ST_FSMState<T_STATE, T_OWNER> iStateObject) {
        iStateObject.SetMachine(this);
        mStates[iState] = iStateObject;
    }

    /// <summary>
    /// Returns whether the state changed: an unknown state, or the current one unless forced, is refused.
    /// </summary>
    public bool ChangeState(T_STATE iState, bool iIsForce) {
        ST_FSMState<T_STATE, T_OWNER> aNext;
        if (!mStates.TryGetValue(iState, out aNext)) {
            return false;
        }
        if (!iIsForce && mCurrentState == aNext) {
            return false;
        }
        if (mCurrentState != null) {
            mCurrentState.Exit();
        }
        mCurrent = iState;
        mCurrentState = aNext;
        aNext.Enter();
        return true;
    }

    public T_STATE GetCurrentState() {
        return mCurrent;
    }

    public void Update() {
        if (mCurrentState != null) {
            mCurrentState.Update();
        }
    }
}
