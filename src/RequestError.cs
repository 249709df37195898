/*
 * Pairs a failed request's exception with its helper for failure callbacks.
 */
using Proyecto26;
using UnityEngine;

public class RequestError
{
    public RequestException err;
    public RequestHelper helper;
}
