/// <summary>
/// One state of an ST_FSM; GetThis gives the machine's owner.
/// </summary>
public class ST_FSMState<T_STATE, T_OWNER> {
    private ST_FSM<T_STATE, T_OWNER> mMachine;

    public void SetMachine(ST_FSM<T_STATE, T_OWNER> iMachine) {
        mMachine = iMachine;
    }

    protected T_OWNER GetThis() {
        return mMachine.GetOwner();
    }

    public virtual void Enter() {}

    public virtual void Update() {}

    public virtual void Exit() {}
}
