/*
 * Easy Save type handler that writes a Guid as its byte array and rebuilds it with the byte-array
 * Guid constructor, which needs exactly 16 bytes.
 */
using System;
using UnityEngine;

namespace BraraRo.IV
{
    public class EasySaveLoadGuid: ES2Type
    {
        public EasySaveLoadGuid() : base(typeof(System.Guid))
        {
        }

        public override object Read(ES2Reader reader)
        {
            Guid guid = new Guid(reader.ReadArray<byte>());
            return guid;
        }

        public override void Write(object data, ES2Writer writer)
        {
            Guid guid = (Guid)data;
            writer.Write<byte> (guid.ToByteArray());
        }
    }
}
