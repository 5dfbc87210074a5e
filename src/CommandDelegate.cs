/*
 * Signature for coroutine callbacks that receive an integer result and string data.
 */
using System.Collections;

public delegate IEnumerator CommandDelegate(int in_result, string in_data);
