namespace FullSerializer {
    /// <summary>
    /// Defines how members will be serialized; it can either be opt in (and
    /// members need to included using [fsProperty]) or opt out (and members
    /// are excluded using [fsIgnore]). By default, the serialization of a
    /// type's members is defined by fsConfig.DefaultMemberSerialization.
    ///
    /// As well, the fields which are considered are configured by
    /// fsConfig.DefaultMemberAccessibility, which by default is set to public
    /// fields and properties only.
    /// </summary>
    public enum fsMemberSerialization {
        OptIn,
        OptOut,
        /// <summary>
        /// Default sits last with value 2; OptIn is 0, so an uninitialised field reads as OptIn.
        /// </summary>
        Default
    }
}
