/*
 * Delegate types for opening a HART form by name or a fieldbus form by fieldbus and form type;
 * each returns an object.
 */
namespace SOLVIZA.UI.Base.Channels
{
    using SOLVIZA.Module.Fieldbus;

    public delegate object ShowHartFormsEventHandler(string formName);

    public delegate object ShowPAFFFormEventHandler(FieldbusType fieldbusType, FieldbusFormType fieldbusFormType);
}
