"use strict";
// A small script to try the example on: parse it, write it back, run both with node.
class Counter {
    #count = 0;
    static made = 0;
    constructor(start) { this.#count = start; Counter.made++; }
    get value() { return this.#count; }
    add(n = 1) { this.#count += n; return this; }
    *[Symbol.iterator]() { for (let i = 0; i < this.#count; i++) yield i; }
}

const c = new Counter(2).add().add(2);
console.log(c.value, [...c], Counter.made);

async function twice(x) {
    const v = await Promise.resolve(x);
    return v * 2;
}
twice(21).then(v => console.log("async", v));

const { a, b: [first, , third = 3], ...rest } = { a: 1, b: [10, 20], x: 7 };
console.log(a, first, third, rest, Math.max(...[4, 9, 2]));

const deep = { inner: { list: null } };
console.log(deep?.inner?.list?.length ?? "none", deep.missing?.());

function tag(strings, ...values) {
    return strings.raw.join("|") + " " + values.join(",");
}
console.log(tag`one${1}two\n${2}`, `plain ${a + first} text`);

outer: for (let i = 0; i < 3; i++) {
    for (let j = 0; j < 3; j++) {
        if (j > i) continue outer;
        if (i == 2) break outer;
        console.log("pair", i, j);
    }
}
console.log(10 - 4 - 3, 2 * 3 + 4, /a\/b/.test("a/b") ? "match" : "no");
