/*
 * A PopView whose isSuccess reports false unless a subclass overrides it.
 */
using UnityEngine;

public class ToolPopView : PopView {

    public virtual bool isSuccess()
    {
        return false;
    }

}
