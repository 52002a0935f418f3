/*
 * A serializable form of a measurement unit for Protocol Buffers, with protobuf-net member numbers
 * 1 to 8 for the id, names, type, customization flag, reference unit id and factor. Implicit
 * conversions link it to Unit. When converting out, only a customized unit with a negative id also
 * carries its reference id and factor. When converting back, such a unit is rebuilt as a
 * PressureUnit over its reference, id 2000 becomes a TextualUnit built from its name, and every
 * other id is looked up in Units.
 */
using ProtoBuf;
using SOLVIZA.Documenting.Common;
using XmasCE.Application.Core;

namespace SOLVIZA.Documenting.DataInterface
{
    [ProtoContract]
    public class DIUnit
    {
        /// <summary>
        /// Id 2000 marks a textual unit, which is rebuilt from its name alone rather than looked up
        /// by id.
        /// </summary>
        public const int TextualUnitId = 2000;
        public const int EmptyUnitId = 65535;

        private int _Id;
        /// <summary>
        /// The member numbers define the wire format, so changing or reusing one stops earlier
        /// serialized data from reading back correctly.
        /// </summary>
        [ProtoMember(1)]
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        private string _Name;
        [ProtoMember(2)]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _Alias;
        [ProtoMember(3)]
        public string Alias
        {
            get { return _Alias; }
            set { _Alias = value; }
        }
        private string _Official;
        [ProtoMember(4)]
        public string Official
        {
            get { return _Official; }
            set { _Official = value; }
        }
        private DIUnitType _UnitType;
        [ProtoMember(5)]
        public DIUnitType UnitType
        {
            get { return _UnitType; }
            set { _UnitType = value; }
        }

        private bool _IsCustomized = false;
        [ProtoMember(6)]
        public bool IsCustomized
        {
            get { return _IsCustomized; }
            set { _IsCustomized = value; }
        }
        /// <summary>
        /// Units that are not customized get 0 here and in Factor, as the five-argument constructor
        /// shows.
        /// </summary>
        private int _ReferenceUnitId = 0;
        [ProtoMember(7)]
        public int ReferenceUnitId
        {
            get { return _ReferenceUnitId; }
            set { _ReferenceUnitId = value; }
        }
        private double _Factor = 0;
        [ProtoMember(8)]
        public double Factor
        {
            get { return _Factor; }
            set { _Factor = value; }
        }
        /// <summary>
        /// The serializer needs this parameterless constructor to create an instance before it
        /// fills in the members.
        /// </summary>
        public DIUnit()
        {
        }
        public DIUnit(int id, string name, string alias, string official, DIUnitType unitType, 
            bool isCustomized, int refUnitId, double refFactor)
        {
            Id = id;
            Name = name;
            Alias = alias;
            Official = official;
            UnitType = unitType;
            IsCustomized = isCustomized;
            ReferenceUnitId = refUnitId;
            Factor = refFactor;
        }
        public DIUnit(int id, string name, string alias, string official, DIUnitType unitType)
            :this(id, name, alias, official, unitType, false, 0, 0)
        {
        }

        /// <summary>
        /// unit must not be null. A customized unit with a negative id is treated as a
        /// PressureUnit, so it has to be one for its reference and factor to be read.
        /// </summary>
        public static implicit operator DIUnit(Unit unit)
        {
            if (unit.IsCustomized && unit.Id < 0)//Only customized pressure units will be converted
            {
                PressureUnit unt = unit as PressureUnit;

                return new DIUnit(unt.Id, unt.Name, unt.Alias, unt.Official, unt.UnitType,
                    unt.IsCustomized, unt.Reference.Id, unt.Factor);
            }
            else
            {
                return new DIUnit(unit.Id, unit.Name, unit.Alias, unit.Official, unit.UnitType);
            }
        }
        /// <summary>
        /// Returns null for a null DIUnit.
        /// </summary>
        public static implicit operator Unit(DIUnit diUnit)
        {
            Unit unit = null;
            if (null != diUnit)
            {
                // For example, id -3 with IsCustomized true takes this path, while id -3 without
                // the flag falls through to the lookup by id.
                if (diUnit.IsCustomized && diUnit.Id < 0)
                {
                    // The reference is found by its id as a FactorialUnit, and the id is narrowed
                    // to short for the PressureUnit constructor.
                    FactorialUnit reference = Units.GetUnitById(diUnit.ReferenceUnitId) as FactorialUnit;

                    unit = new PressureUnit((short)diUnit.Id, diUnit.Name, diUnit.Alias, diUnit.Official,
                        reference, diUnit.Factor, true, diUnit.IsCustomized);
                }
                else if (diUnit.Id == TextualUnitId)
                    unit = new TextualUnit(diUnit.Name);
                else
                    unit = Units.GetUnitById(diUnit.Id);
            }
            return unit;
        }
    }
}
