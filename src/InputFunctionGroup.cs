/*
 * Serializable list of InputFunction values that InputManager treats as one group when looking for
 * key conflicts.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class InputFunctionGroup
{
    public List<InputFunction> functions = new List<InputFunction>();
}
