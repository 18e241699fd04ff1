/*
 * Builds a position from a Decal MessageStruct. The cell and the x, y and z coordinates are read
 * on every path, while velocity and the four quaternion parts depend on the message's flags field.
 * All properties are read-only, so values are set only by the constructor and by Velocity. The
 * velocity and quaternion getters carry ProtoIgnore, and the class itself has no ProtoContract.
 */
using System;
using Decal.Adapter;
using ProtoBuf;

namespace AetherFilter
{
    public class PositionData
    {
        private int _LandCell;
        private float _X;
        private float _Y;
        private float _Z;
        private float _dX;
        private float _dY;
        private float _dZ;
        private float _wQuat;
        private float _xQuat;
        private float _yQuat;
        private float _zQuat;

        public int LandCell
        {
            get { return _LandCell; }
        }
        public float X
        {
            get { return _X; }
        }
        public float Y
        {
            get { return _Y; }
        }
        public float Z
        {
            get { return _Z; }
        }
        [ProtoIgnore]
        public float dX
        {
            get { return _dX; }
        }
        [ProtoIgnore]
        public float dY
        {
            get { return _dY; }
        }
        [ProtoIgnore]
        public float dZ
        {
            get { return _dZ; }
        }
        [ProtoIgnore]
        public float wQuat
        {
            get { return _wQuat; }
        }
        [ProtoIgnore]
        public float xQuat
        {
            get { return _xQuat; }
        }
        [ProtoIgnore]
        public float yQuat
        {
            get { return _yQuat; }
        }
        [ProtoIgnore]
        public float zQuat
        {
            get { return _zQuat; }
        }

        /// <summary>
        /// Leaves every field at 0.
        /// </summary>
        internal PositionData()
        {
        }
        internal PositionData(MessageStruct PositionStruct)
        {
            // Flags default to 0 when the struct has no flags entry. That takes the branch that
            // reads all four quaternion parts and no velocity.
            int flags = 0;
            if (PositionStruct.Value<String>("flags") != null)
            {
                flags = PositionStruct.Value<int>("flags");
            }
            _LandCell = PositionStruct.Value<int>("landcell");
            _X = PositionStruct.Value<float>("x");
            _Y = PositionStruct.Value<float>("y");
            _Z = PositionStruct.Value<float>("z");
            // With flags 0, velocity is not read and stays 0 unless Velocity sets it later.
            if (flags == 0)
            {
                _wQuat = PositionStruct.Value<float>("wQuat");
                _xQuat = PositionStruct.Value<float>("xQuat");
                _yQuat = PositionStruct.Value<float>("yQuat");
                _zQuat = PositionStruct.Value<float>("zQuat");
            }
            else
            {
                // Bit 0x1 means velocity is present. Bits 0x8 to 0x40 each mark one quaternion
                // part as absent, so absent parts stay 0.
                if ((flags & 0x1u) != 0)
                {
                    // Velocity keys are lowercase dx, dy and dz, while the quaternion keys use
                    // mixed case such as wQuat.
                    _dX = PositionStruct.Value<float>("dx");
                    _dY = PositionStruct.Value<float>("dy");
                    _dZ = PositionStruct.Value<float>("dz");
                }
                // For example, flags 0x48 reads xQuat and yQuat, and leaves wQuat and zQuat at 0.
                if ((flags & 0x8u) == 0)
                {
                    _wQuat = PositionStruct.Value<float>("wQuat");
                }
                if ((flags & 0x10u) == 0)
                {
                    _xQuat = PositionStruct.Value<float>("xQuat");
                }
                if ((flags & 0x20u) == 0)
                {
                    _yQuat = PositionStruct.Value<float>("yQuat");
                }
                if ((flags & 0x40u) == 0)
                {
                    _zQuat = PositionStruct.Value<float>("zQuat");
                }
            }
        }

        /// <summary>
        /// Replaces only dX, dY and dZ; the cell, coordinates and quaternion keep the values the
        /// constructor read.
        /// </summary>
        internal void Velocity(float dx, float dy, float dz)
        {
            _dX = dx;
            _dY = dy;
            _dZ = dz;
        }
    }
}
